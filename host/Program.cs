// The start: does the engine's part for the game's scripts. Builds the scenes in code (SceneBuilders),
// loads the asked one and runs the player loop on typed commands read from standard input.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        string scene = args.Length > 0 && !args[0].StartsWith("-") ? args[0] : Scenes.menuScreen;
        SceneBuilders.RegisterAll();
        SceneManager.LoadScene(scene);
        if (args.Contains("--server")) SceneBuilders.StartServer();
        Engine.Frame();
        string line;
        while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
        {
            Console.Out.Write(SceneBuilders.HostCommand(line) ?? Engine.Command(line));
            Console.Out.Flush();
        }
    }
}
