// Name and main menu (enter the lobby menu, quick start, quit).
using System.IO;
using System.Linq;
using Fusion;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests cover the name screen and main menu: keeping a typed name, the guest name given to a
/// blank entry, quitting, and quick start with and without a server session. Results are read from
/// PlayerPrefs, the lobby repository, the staging server's player map and the scene name on the
/// first screen line.
/// </summary>
public class MenuTests
{
    static string Scene() => Game.Screen().Split('\n')[0];

    [Fact]
    public void TypedNameIsKeptAndOpensLobbyMenu()
    {
        string dir = Directory.CreateTempSubdirectory("game-test").FullName;
        // Its own folder lets the restart below keep PlayerPrefs.
        Game.Start("menu", dir);

        Game.Do("type PlayerNameField Alice", "click EnterLobbyButton");

        Assert.Equal("scene lobbyMenu", Scene());
        Assert.Equal("Alice", PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession));
        Game.Start("menu", dir);
        Assert.Contains("PlayerNameField: input \"Alice\"", Game.Screen());
        Game.Do("click QuitButton");
        // Quit only records the request on the engine.
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void BlankNameGetsGuestSessionNameAndIsNotStored()
    {
        Game.Start("menu");

        // A name of only spaces counts as blank.
        Game.Do("type PlayerNameField \"   \"", "click EnterLobbyButton");

        string session = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession);
        Assert.Matches("^Guest[0-9]+$", session);
        // The digits after the five letters of "Guest" lie in 10 to 996.
        Assert.InRange(int.Parse(session.Substring(5)), 10, 996);
        // A guest name is never saved as the stored name.
        Assert.Equal("", PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameStored, ""));
    }

    [Fact]
    public void QuickStartWithoutServerReturnsToMenuAndLeavesLobby()
    {
        Game.Start("menu");

        Game.Do("type PlayerNameField Alice", "click QuickStartButton");

        // Without a server session, quick start falls back to the menu and leaves no lobby or
        // client controller behind.
        Assert.Equal("scene menu", Scene());
        Assert.Null(LobbyRepository.Instance.GetLobby());
        Assert.Null(Object.FindObjectOfType<FusionClientController>());
    }

    [Fact]
    public void QuickStartWithServerCreatesLobbyAndOpensGame()
    {
        Game.Start("menu");
        SceneBuilders.StartServer();

        Game.Do("type PlayerNameField Alice", "click QuickStartButton", "wait 0.1");

        Assert.Equal("scene game", Scene());
        // Quick start with a server publishes the server's session name as the lobby's session
        // code.
        Assert.Equal(NetworkRunner.Instances.Single(r => r.IsServer).SessionInfo.Name, LobbyTests.Data(LobbyDataObjectKey.SESSION_CODE));
        Assert.Equal("Alice", FusionStagingServerController.Instance.GetPlayerListMap().Values.Single().PlayerName.Value);
    }
}
