// Test helper: loads a scene through host/'s builders on a fresh engine and drives it with typed commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Fusion;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Xunit.Sdk;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: DeleteDataFolders]

/// <summary>Deletes the data folders a test started the game with when the test ends.</summary>
public sealed class DeleteDataFolders : BeforeAfterTestAttribute
{
    public override void After(MethodInfo methodUnderTest)
    {
        foreach (string dir in Game.Folders) if (Directory.Exists(dir)) Directory.Delete(dir, true);
        Game.Folders.Clear();
    }
}

public static class Game
{
    private static bool registered;
    internal static readonly HashSet<string> Folders = new HashSet<string>();

    /// <summary>A fresh engine (new data folder, so PlayerPrefs and maps start empty) with SCENE loaded.</summary>
    public static void Start(string scene, string dataPath = null)
    {
        if (!registered) { SceneBuilders.RegisterAll(); registered = true; }
        Engine.LogOutput = null;
        dataPath ??= Directory.CreateTempSubdirectory("game-test").FullName;
        Folders.Add(dataPath);
        Engine.Reset(dataPath);
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    public static string Do(params string[] commands)
    {
        string output = "";
        foreach (string c in commands) output += SceneBuilders.HostCommand(c) ?? Engine.Command(c);
        return output;
    }

    public static string Screen() => Engine.Command("screen");

    // ---- the game scene ----

    /// <summary>
    /// A 2-player match as the host plays it: the server session (--server), Alice hosts a lobby that Bob
    /// joins, both ready, Alice starts the game (her client joins as player 1), Bob's machine joins as player 2. With
    /// bobReady Bob is ready (Alice's bench-warmer turn ends at once) and ends his bench-warmer turn: it is Alice's first
    /// card turn.
    /// </summary>
    public static void StartMatch(bool bobReady = true)
    {
        LobbyTests.HostLobby("Alice", server: true);
        Do("lobby join Bob", "lobby Bob ready", "click ReadyButton", "wait 1.1", "click StartGameButton", "remote join Bob", "wait 0.1");
        if (bobReady) Do("remote Bob ready", "remote Bob endturn", "wait 3");
    }

    public static MainGameplayController Main => MainGameplayController.Instance;
    public static FusionGameplayPlayerController Me => FusionGameplayPlayerController.Instance;
    /// <summary>Player 1 (Alice, this machine), shown as [Player:1].</summary>
    public static PlayerRef P1 => Me.Object.InputAuthority;
    public static FusionGameplayPlayerController Bob =>
        UnityEngine.Object.FindObjectsOfType<FusionGameplayPlayerController>().First(c => c.Object.InputAuthority.RawEncoded == 2);
    public static WelbevexCharacterController Unit(int x, int y) =>
        PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(x, y)).WelbevexCharacterController;
    public static WelbevexCharacterController[] Units() =>
        PathfindingController.Instance.FindAllCharactersPrimitive().Select(p => Unit(p.x, p.y)).ToArray();

    /// <summary>Empties the board with the game's despawn, then spawns each (x, y, owner player as shown: [Player:N], character id).</summary>
    public static void Board(params (int x, int y, int owner, int id)[] units)
    {
        foreach (WelbevexCharacterController u in Units())
        {
            Main.DespawnCharacterFromGrid(u.GetGridPosition());
            Main.DespawnCharacterFinal(u.Object);
        }
        foreach (var (x, y, owner, id) in units) Main.SpawnCharacter(new GridPosition(x, y), (PlayerRef)(owner - 1), id);
        Do("wait 3");
    }

    /// <summary>Player 1's hand holds these card ids in this order (the server's hand), with that much stamina.</summary>
    public static void Hand(int stamina, params int[] ids)
    {
        for (int i = 0; i < 7; i++)
        {
            Me.PlayerHand.Set(i, i < ids.Length ? ids[i] : 0);
            Me.PlayerCardHandPositions.Set(i, i < ids.Length ? i : -1);
        }
        Me.SetCurrentStamina(stamina);
        Do("wait 0.2");
    }

    /// <summary>Clicks each object in turn, past the selection's 0.1 s click cooldown.</summary>
    public static string Click(params string[] names) => string.Concat(names.Select(n => Do("click " + n, "wait 0.2")));
}
