// Lobby menu, lobby settings and map list, lobby room, starting a match.
using System.IO;
using System.Linq;
using Fusion;
using TMPro;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// These tests walk the path from the menu to a match: naming, the lobby menu, lobby settings and
/// the map list, the lobby room, and starting a Fusion session. Other machines' members are
/// simulated through Member, which sends the host's typed `lobby` command. Data reads the lobby's
/// stored values back from LobbyService rather than from the UI. The room is checked through the
/// name cards under PlayerCards and SpectatorCards, and through the scene name on the first screen
/// line. HostLobby and CarolInMenuAndHanaHosts set up the two usual starting points: this machine
/// hosting, or this machine in the lobby menu while Hana hosts.
/// </summary>
public class LobbyTests
{
    /// <summary>Name typed in the menu, then lobby menu, Host, settings (4 seats), Host: the lobby room of a new lobby.</summary>
    internal static void HostLobby(string name, bool server = false)
    {
        Game.Start("menu");
        // With server set, a server session starts before the lobby is hosted. The start-a-match
        // tests pass it because they later press StartGameButton.
        if (server) SceneBuilders.StartServer();
        // HostButton is clicked twice: first in the lobby menu, which opens settings, then in
        // settings, which creates the lobby with the four seats set by MaxPlayerSlider.
        Game.Do($"type PlayerNameField {name}", "click EnterLobbyButton", "click HostButton", "slide MaxPlayerSlider 4", "click HostButton");
    }

    /// <summary>A value of the lobby's data as the service holds it now.</summary>
    internal static string Data(string key) =>
        LobbyService.Instance.GetLobbyAsync(LobbyRepository.Instance.GetLobby().Id).Result.Data[key].Value;

    /// <summary>A member on another machine (the host's typed `lobby` command); returns its last word (a lobby code for host/join).</summary>
    internal static string Member(string line) => Game.Do(line).Trim().Split(' ').Last();

    /// <summary>The name cards shown under PlayerCards or SpectatorCards.</summary>
    static string[] Names(string parent) =>
        Engine.Find(parent).GetComponentsInChildren<TMP_Text>().Select(t => t.text).Where(t => t != "").ToArray();

    /// <summary>
    /// The first line of the screen dump names the scene, for example "scene lobbyRoom".
    /// </summary>
    static string Scene() => Game.Screen().Split('\n')[0];

    /// <summary>Carol joins CODE from the lobby menu and looks at the room.</summary>
    static void JoinAsCarol(string code) =>
        Game.Do($"type LobbyCodeField {code}", "click JoinButton", "screen");

    static string CarolInMenuAndHanaHosts()
    {
        Game.Start("menu");
        // Carol stays in the lobby menu, so each test decides how and whether she joins.
        Game.Do("type PlayerNameField Carol", "click EnterLobbyButton");
        // Hana hosts from another machine, and Member returns the last word of the reply, which is
        // her lobby code.
        return Member("lobby host Hana");
    }

    // ---- lobby menu ----

    [Fact]
    public void GoodCodeJoinsAsPlayerWhileSeatsRemain()
    {
        string code = CarolInMenuAndHanaHosts();
        var log = new StringWriter();
        Engine.LogOutput = log;
        // A code of the right length that matches no lobby leaves Carol in the lobby menu.
        JoinAsCarol("ZZZZZZ");
        Assert.Equal("scene lobbyMenu", Scene());
        // The log captured since logging was redirected must show no null-reference error from the
        // failed join.
        Assert.DoesNotContain("NullReferenceException", log.ToString());

        JoinAsCarol(code);

        Assert.Equal("scene lobbyRoom", Scene());
        // The host's card is marked "M: ". Carol lands among the players because seats remain.
        Assert.Equal(new[] { "M: Hana", "Carol" }, Names("PlayerCards"));
        // A member who is not the host gets no settings button.
        Assert.DoesNotContain("SettingsButtonLabel", Game.Screen());
    }

    [Fact]
    public void BlankNameJoinsUnderItsGuestSessionName()
    {
        Game.Start("menu");
        Game.Do("click EnterLobbyButton");

        JoinAsCarol(Member("lobby host Hana"));

        // With no typed name, the card shows the guest name that entering the lobby menu saved
        // under PlayerNameSession.
        Assert.Equal(new[] { "M: Hana", PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession) }, Names("PlayerCards"));
    }

    [Fact]
    public void FullLobbyKeepsJoinerSpectator()
    {
        string code = CarolInMenuAndHanaHosts();
        // Hana plus these three make four players, so Carol's join can only seat her as a
        // spectator.
        foreach (string n in new[] { "Pat", "Quinn", "Ray" }) Member($"lobby join {n} {code}");

        JoinAsCarol(code);

        Assert.Equal(new[] { "Carol" }, Names("SpectatorCards"));
        Assert.Equal(4, Names("PlayerCards").Length);
    }

    [Fact]
    public void WrongLengthCodeDoesNothing()
    {
        CarolInMenuAndHanaHosts();
        var log = new StringWriter();
        Engine.LogOutput = log;

        // Five characters, one short of a code.
        JoinAsCarol("ZZZZZ");

        Assert.Equal("scene lobbyMenu", Scene());
        Assert.Equal("", log.ToString());   // never asked the service (an unknown code logs "Lobby not found")
    }

    // ---- lobby settings and map list ----

    [Fact]
    public void SettingsCreateLobbyAndMapListPicksMap()
    {
        // One folder is shared so that maps published in gridMaker are listed again in lobbyMenu.
        string dir = Directory.CreateTempSubdirectory("game-test").FullName;
        Game.Start("gridMaker", dir);
        // Arena is widened to 6. Bay keeps the default size, listed below as 4 x 4.
        Game.Do("type MapNameField Arena", "slide WidthSlider 6", "click PublishButton",
            "click NewMapButton", "type MapNameField Bay", "click PublishButton");
        Game.Start("lobbyMenu", dir);
        Game.Do("click HostButton", "click MapListButton");
        string list = Game.Screen();
        Assert.Contains("MapListTileName: \"Arena\"\nMapListTileSize: \"6 x 4\"\n", list);
        Assert.Contains("MapListTileName: \"Bay\"\nMapListTileSize: \"4 x 4\"\n", list);
        // Before anything is clicked, the first map in the list is the selected one.
        Assert.Contains("SelectedMapLabel: \"Selected: Arena\"", list);

        // "#2" addresses the second tile clone, which is Bay.
        Game.Do("click MapListTile(Clone)#2", "slide MaxPlayerSlider 3", "slide MaxRoundSlider 5", "slide TimeLimitSlider 90");
        Assert.Contains("SelectedMapLabel: \"Selected: Bay\"", Game.Screen());
        Game.Do("click HostButton");

        Assert.Equal("scene lobbyRoom", Scene());
        // The slider values come back from the service as strings.
        Assert.Equal(new[] { "3", "5", "90", "DummyMap" },
            new[] { LobbyDataObjectKey.MAX_PLAYERS, LobbyDataObjectKey.MAX_ROUNDS, LobbyDataObjectKey.TIME_PER_TURN, LobbyDataObjectKey.MAP }.Select(Data));
    }

    [Fact]
    public void SettingsFromLobbyRoomUpdateSameLobby()
    {
        HostLobby("Alice");
        string code = LobbyRepository.Instance.GetLobbyCode();

        // Settings opened from the room edit the current lobby instead of creating a new one.
        Game.Do("click SettingsButton");
        string screen = Game.Screen();
        // From the room, the host button reads "Back to Lobby" and there is no back button.
        Assert.Contains("HostButtonText: \"Back to Lobby\"", screen);
        Assert.DoesNotContain("BackButtonLabel", screen);
        // The sliders open at the lobby's current values, here the 4 seats set by HostLobby.
        Assert.Contains("MaxPlayerSlider: value 4", screen);
        Game.Do("slide MaxRoundSlider 7", "click HostButton");

        Assert.Equal("scene lobbyRoom", Scene());
        // An unchanged code shows that the same lobby was updated in place.
        Assert.Equal(code, LobbyRepository.Instance.GetLobbyCode());
        Assert.Equal("7", Data(LobbyDataObjectKey.MAX_ROUNDS));
        // A setting left untouched keeps its stored value.
        Assert.Equal("4", Data(LobbyDataObjectKey.MAX_PLAYERS));
    }

    [Fact]
    public void SettingsStartFromLastSavedValuesAfterRestart()
    {
        string dir = Directory.CreateTempSubdirectory("game-test").FullName;
        // Started in its own folder, so the saved slider values persist through PlayerPrefs when
        // the scene is restarted below.
        Game.Start("lobbySetting", dir);
        Game.Do("slide MaxPlayerSlider 3", "slide MaxRoundSlider 6", "slide TimeLimitSlider 45", "click HostButton");

        Game.Start("lobbySetting", dir);

        string screen = Game.Screen();
        Assert.Contains("MaxPlayerSlider: value 3\nMaxRoundSlider: value 6\nTimeLimitSlider: value 45\n", screen);
        // With no lobby open, the button reads "Host".
        Assert.Contains("HostButtonText: \"Host\"", screen);
    }

    // ---- lobby room ----

    [Fact]
    public void RoomShowsMembersReadyAndSwitchesSide()
    {
        HostLobby("Alice");
        // The trailing "Spectator" seats Bob on the spectator side.
        Member($"lobby join Bob {LobbyRepository.Instance.GetLobbyCode()} Spectator");
        // The 1.1 s wait lets the room's next poll pick up Bob's join.
        Game.Do("wait 1.1");
        Assert.Equal(new[] { "M: Alice" }, Names("PlayerCards"));
        Assert.Equal(new[] { "Bob" }, Names("SpectatorCards"));

        Game.Do("click ReadyButton");
        Assert.Contains("ReadyButton: color RGBA(0.000, 255.000, 0.000", Game.Screen());

        // Even the host can move sides, which leaves the player side empty.
        Game.Do("click JoinSpectatorsButton", "wait 1.1");
        Assert.Empty(Names("PlayerCards"));
        Assert.Equal(new[] { "M: Alice", "Bob" }, Names("SpectatorCards"));

        Game.Do("click JoinPlayersButton", "wait 1.1");
        Assert.Equal(new[] { "M: Alice" }, Names("PlayerCards"));
    }

    [Fact]
    public void MemberWhoLeftIsBlankedOnNextPoll()
    {
        HostLobby("Alice");
        Member("lobby join Bob");
        Game.Do("wait 1.1");
        Assert.Equal(new[] { "M: Alice", "Bob" }, Names("PlayerCards"));

        // Bob leaves from his own machine, and the next poll drops his card.
        Member("lobby Bob leave");
        Game.Do("wait 1.1");

        Assert.Equal(new[] { "M: Alice" }, Names("PlayerCards"));
    }

    [Fact]
    public void MemberNotReadyBlocksLobbyReady()
    {
        HostLobby("Alice");
        Member("lobby join Bob");
        Game.Do("click ReadyButton", "wait 1.1");
        Assert.Contains("ReadyLight: color RGBA(1.000, 0.000, 0.000", Game.Screen());
        // Alice is ready but Bob is not, so the lobby stays "No" and the light stays red.
        Assert.Equal("No", Data(LobbyDataObjectKey.LOBBY_READY));

        Member("lobby Bob ready");
        Game.Do("wait 1.1");

        // Once every player is ready, the light turns green and the service stores "Ready".
        Assert.Contains("ReadyLight: color RGBA(0.000, 1.000, 0.000", Game.Screen());
        Assert.Equal("Ready", Data(LobbyDataObjectKey.LOBBY_READY));
    }

    [Fact]
    public void EmptyPlayerSideIsNeverReady()
    {
        HostLobby("Alice");
        Game.Do("click ReadyButton", "wait 1.1");
        // A lone ready host is enough for the lobby to be ready.
        Assert.Equal("Ready", Data(LobbyDataObjectKey.LOBBY_READY));

        // Moving the only player to spectators leaves no players, and the lobby drops back to
        // "No".
        Game.Do("click JoinSpectatorsButton", "wait 1.1");

        Assert.Contains("ReadyLight: color RGBA(1.000, 0.000, 0.000", Game.Screen());
        Assert.Equal("No", Data(LobbyDataObjectKey.LOBBY_READY));
    }

    [Fact]
    public void HostLeavingDeletesLobby()
    {
        HostLobby("Alice");
        Member("lobby join Bob");
        string id = LobbyRepository.Instance.GetLobby().Id;

        Game.Do("click LeaveButton");

        Assert.Equal("scene menu", Scene());
        // The deleted lobby can no longer be fetched, so the lookup throws.
        Assert.ThrowsAny<System.Exception>(() => LobbyService.Instance.GetLobbyAsync(id).Result);
    }

    [Fact]
    public void MemberLeavingKeepsLobbyForOthers()
    {
        JoinAsCarol(CarolInMenuAndHanaHosts());
        string id = LobbyRepository.Instance.GetLobby().Id;

        // Carol, not the host, leaves. Hana's lobby survives with only Hana in it.
        Game.Do("click LeaveButton");

        Assert.Equal("scene menu", Scene());
        Player[] left = LobbyService.Instance.GetLobbyAsync(id).Result.Players.ToArray();
        Assert.Equal(new[] { "Hana" }, left.Select(p => p.Data[PlayerDataObjectKey.NAME].Value));
    }

    [Fact]
    public void LobbyDeletedElsewhereReturnsMemberToMenu()
    {
        JoinAsCarol(CarolInMenuAndHanaHosts());

        // The lobby is deleted from outside the game, and Carol's next poll sends her back to the
        // menu.
        LobbyService.Instance.DeleteLobbyAsync(LobbyRepository.Instance.GetLobby().Id).Wait();
        Game.Do("wait 1.1");

        Assert.Equal("scene menu", Scene());
    }

    // ---- start a match ----

    [Fact]
    public void HostStartsSessionPublishesCodeAndGameOpens()
    {
        HostLobby("Alice", server: true);
        Member("lobby join Bob");
        Member("lobby Bob ready");
        Game.Do("click ReadyButton", "wait 1.1", "click StartGameButton");

        // The server runner's session name is the code the lobby publishes.
        string session = NetworkRunner.Instances.Single(r => r.IsServer).SessionInfo.Name;
        Assert.False(string.IsNullOrEmpty(session));
        Assert.Equal(session, Data(LobbyDataObjectKey.SESSION_CODE));
        // The host waits in staging until the other player's client arrives.
        Assert.Equal("scene gameStaging", Scene());

        // Once Bob's machine joins the session, the game scene opens.
        Game.Do("remote join Bob", "wait 0.1");

        Assert.Equal("scene game", Scene());
        Assert.Equal(new[] { "Alice", "Bob" },
            FusionStagingServerController.Instance.GetPlayerListMap().Values.Select(p => p.PlayerName.Value).OrderBy(n => n));
    }

    [Fact]
    public void StartGameWaitsForLobbyReady_ARefusedPressKeepsTheRoomPolling()
    {
        HostLobby("Alice", server: true);
        Member("lobby join Bob");
        // Bob is not ready, so the Start press is refused.
        Game.Do("click ReadyButton", "wait 1.1", "click StartGameButton");

        Assert.Equal("scene lobbyRoom", Scene());
        // A refused start publishes no session code.
        Assert.Equal("", Data(LobbyDataObjectKey.SESSION_CODE));
        Member("lobby Bob ready");
        // After Bob readies and the room polls again, the same button starts the session.
        Game.Do("wait 1.1", "click StartGameButton");
        Assert.Equal("scene gameStaging", Scene());
    }

    [Fact]
    public void PlayerLeavingStagingIsDroppedFromTheCount()
    {
        HostLobby("Alice", server: true);
        foreach (string n in new[] { "Bob", "Cy" }) { Member($"lobby join {n}"); Member($"lobby {n} ready"); }
        Game.Do("click ReadyButton", "wait 1.1", "click StartGameButton");

        // Bob joins staging and leaves before Cy arrives.
        Game.Do("remote join Bob", "remote Bob leave", "remote join Cy", "wait 0.1");

        // With Bob dropped, only two of the three expected players are in, so staging does not
        // move on.
        Assert.Equal("scene gameStaging", Scene());
        Assert.Equal(new[] { "Alice", "Cy" },
            FusionStagingServerController.Instance.GetPlayerListMap().Values.Select(p => p.PlayerName.Value).OrderBy(n => n));
    }

    [Fact]
    public void HeadlessServerBootsItselfIntoStaging()
    {
        Game.Start("menu");
        // In batch mode, loading the menu boots the server straight into staging without any
        // lobby.
        Application.isBatchMode = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("menu");
        Engine.Frame();
        Assert.Equal("scene gameStaging", Scene());

        // A single remote player joining is enough to open the game.
        Game.Do("remote join Ann 1", "wait 0.1");

        Assert.Equal("scene game", Scene());
    }

    [Fact]
    public void MemberJoinsPublishedSessionAndRegisters()
    {
        Game.Start("menu");
        SceneBuilders.StartServer();
        Game.Do("type PlayerNameField Carol", "click EnterLobbyButton");
        // The server session already runs on this machine before Carol joins Hana's lobby.
        JoinAsCarol(Member("lobby host Hana"));
        string session = NetworkRunner.Instances.Single(r => r.IsServer).SessionInfo.Name;

        // Hana publishes the session code into the lobby. Carol's next poll sees it and moves her
        // to staging.
        Member($"lobby Hana session {session}");
        Game.Do("wait 1.1");
        Assert.Equal("scene gameStaging", Scene());
        Game.Do("remote join Hana 2", "wait 0.1");

        Assert.Equal("scene game", Scene());
        PlayerInfo carol = FusionStagingServerController.Instance.GetPlayerListMap().Values.Single(p => p.PlayerName.Value == "Carol");
        // Carol sat on the player side of the lobby, and that carries over as Role.Player.
        Assert.Equal(Role.Player, carol.Role);
    }
}
