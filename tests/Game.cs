// Test helper: loads a scene through host/'s builders on a fresh engine and drives it with typed commands.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    private static bool registered;

    /// <summary>A fresh engine (new data folder, so PlayerPrefs and maps start empty) with SCENE loaded.</summary>
    public static void Start(string scene, string dataPath = null)
    {
        if (!registered) { SceneBuilders.RegisterAll(); registered = true; }
        Engine.LogOutput = null;
        Engine.Reset(dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName);
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static string Do(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += Engine.Command(c);
        return output;
    }

    public static string Screen() => Engine.Command("screen");
}
