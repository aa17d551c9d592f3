// The menu scenes (menu 0, lobbyMenu 1, lobbySetting 2, lobbyRoom 3, gridMaker 4) as their scene files would hold
// them, and the --server option: the dedicated server started inside this playing process.
using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using TMPro;
using Unity.Services.Lobbies;
using Unity.Services.Lobbies.Models;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilders
{
    /// <summary>
    /// The five menu scenes are registered by index, 0 to 4, under their Scenes names.
    /// </summary>
    static void RegisterMenuScenes()
    {
        Engine.RegisterScene(0, Scenes.menuScreen, BuildMenu);
        Engine.RegisterScene(1, Scenes.lobbyMenu, BuildLobbyMenu);
        Engine.RegisterScene(2, Scenes.lobbySetting, BuildLobbySetting);
        Engine.RegisterScene(3, Scenes.lobbyRoom, BuildLobbyRoom);
        Engine.RegisterScene(4, Scenes.gridMaker, BuildGridMaker);
    }

    /// <summary>
    /// Stands for the dedicated server machine: starts its session in this process. The menu's FusionServerController
    /// (or a new one) calls StartSession; the session's scene loads when the first client joins. With -batchmode its
    /// own Start already boots it.
    /// </summary>
    public static void StartServer()
    {
        FusionServerController server = UnityEngine.Object.FindObjectOfType<FusionServerController>();
        // Outside batch mode, a server controller that already exists in the scene is reused and
        // started here.
        if (server != null && Application.isBatchMode) return;
        // When no server controller is found, a new one is created with the server runner prefab
        // before StartSession runs.
        if (server == null) server = Wire.Add<FusionServerController>("FusionServer").Set("serverNetworkRunner", ServerRunnerPrefab());
        server.StartSession();
    }

    // ---- scenes ----

    static void BuildMenu()
    {
        // MenuCanvas also adds the LobbyRepository, so the main menu holds the lobby store
        // alongside its canvas.
        Transform canvas = MenuCanvas();
        Wire.Add<MongoMapApi>("MongoMapApi");
        // StartServer finds this FusionServerController when it runs while the menu scene is
        // loaded.
        Wire.Add<FusionServerController>("FusionServer").Set("serverNetworkRunner", ServerRunnerPrefab());

        // The client controller prefab carries the player runner prefab. The menu receives the
        // client controller prefab rather than a scene instance.
        GameObject clientPrefab = Engine.CreatePrefab("FusionClientController");
        clientPrefab.AddComponent<FusionClientController>().Set("playerRunnerPrefab", RunnerPrefab());

        var menu = Wire.Add<MainMenuController>("MainMenu", canvas)
            .Set("playerNameField", Wire.Add<TMP_InputField>("PlayerNameField", canvas))
            .Set("fusionClientControllerPrefab", clientPrefab);
        Wire.Button("EnterLobbyButton", canvas, "Enter Lobby").onClick.AddListener(menu.EnterLobby);
        Wire.Button("QuickStartButton", canvas, "Quick Start").onClick.AddListener(menu.QuickStart);
        Wire.Button("QuitButton", canvas, "Quit").onClick.AddListener(menu.QuitGame);
    }

    static void BuildLobbyMenu()
    {
        Transform canvas = MenuCanvas();
        var lobbyMenu = Wire.Add<LobbyMenuController>("LobbyMenu", canvas)
            .Set("lobbyCodeField", Wire.Add<TMP_InputField>("LobbyCodeField", canvas));
        Wire.Button("HostButton", canvas, "Host").onClick.AddListener(lobbyMenu.OnHostButtonClicked);
        Wire.Button("JoinButton", canvas, "Join").onClick.AddListener(lobbyMenu.OnJoinButtonClicked);
        Wire.Button("BackButton", canvas, "Back").onClick.AddListener(lobbyMenu.OnBackButtonClicked);
    }

    static void BuildLobbySetting()
    {
        Transform canvas = MenuCanvas();
        // The lobby setting and grid maker scenes each add their own MongoMapApi, as the main menu
        // does.
        Wire.Add<MongoMapApi>("MongoMapApi");

        // Map list tile: name and size labels; its button calls the tile's onClick.
        GameObject tilePrefab = Engine.CreatePrefab("MapListTile");
        var tile = tilePrefab.AddComponent<MapListTileController>()
            .Set("mapName", Wire.PrefabText("MapListTileName", tilePrefab.transform))
            .Set("mapSize", Wire.PrefabText("MapListTileSize", tilePrefab.transform));
        // Each tile's button calls that same tile's onClick. The settings controller receives the
        // tile component as its prefab.
        tilePrefab.AddComponent<Button>().onClick.AddListener(tile.onClick);

        // The controller hooks the back and host buttons itself (Start).
        Button host = Wire.Button("HostButton", canvas);
        var settings = Wire.Add<LobbySettingController>("LobbySetting", canvas)
            .Set("backButton", Wire.Button("BackButton", canvas, "Back"))
            .Set("hostButton", host)
            .Set("hostButtonText", Wire.Text("HostButtonText", host.transform, "Host"))
            .Set("maxPlayerSlider", MenuSlider("MaxPlayerSlider", canvas, 1, 4))
            .Set("maxRoundSlider", MenuSlider("MaxRoundSlider", canvas, 1, 10))
            .Set("maxTimelimitSlider", MenuSlider("TimeLimitSlider", canvas, 15, 120))
            .Set("selectedMapLabel", Wire.Text("SelectedMapLabel", canvas))
            .Set("mapListTileControllerPrefab", tile)
            .Set("mapListContent", Wire.Add<RectTransform>("MapListContent", canvas));
        // The map list is filled only when its button is pressed, not when the scene is built.
        Wire.Button("MapListButton", canvas, "Maps").onClick.AddListener(settings.GenerateMapListContent);
    }

    static void BuildLobbyRoom()
    {
        Transform canvas = MenuCanvas();

        // Spectators are shown with the name card prefab, and players with the player card prefab.
        GameObject cardPrefab = Engine.CreatePrefab("NameCard");
        var nameCard = cardPrefab.AddComponent<NameLabelController>().Set("nameLabel", Wire.PrefabText("NameLabel", cardPrefab.transform));
        GameObject playerCardPrefab = Engine.CreatePrefab("PlayerCard");
        var playerCard = playerCardPrefab.AddComponent<PlayerCardController>().Set("playerNameLabel", Wire.PrefabText("PlayerNameLabel", playerCardPrefab.transform));

        // The room is created first so that the client controller can reference it, and the room
        // later receives the client in turn.
        var room = Wire.Add<LobbyRoomController>("LobbyRoom", canvas);
        var client = Wire.Add<FusionClientController>("FusionClient")
            .Set("playerRunnerPrefab", RunnerPrefab())
            .Set("lobbyRoomController", room);

        // The controller hooks every button itself (Start).
        Button ready = Wire.Button("ReadyButton", canvas, "Ready");
        // The ready button gets an Image as well, which the room receives as
        // readyCheckButtonImage.
        room.Set("playerCardParent", Wire.Obj("PlayerCards", canvas).transform)
            .Set("playerCardController", playerCard)
            .Set("spectatorCardParent", Wire.Obj("SpectatorCards", canvas).transform)
            .Set("spectatorCard", nameCard)
            .Set("settingsButton", Wire.Button("SettingsButton", canvas, "Settings"))
            .Set("leaveLobbyButton", Wire.Button("LeaveButton", canvas, "Leave"))
            .Set("readyCheckbutton", ready)
            .Set("readyCheckButtonImage", ready.gameObject.AddComponent<Image>())
            .Set("startGameButton", Wire.Button("StartGameButton", canvas, "Start Game"))
            .Set("serverReadyGreenlight", Wire.Add<Image>("ReadyLight", canvas))
            .Set("joinPlayers", Wire.Button("JoinPlayersButton", canvas, "Join Players"))
            .Set("joinSpectators", Wire.Button("JoinSpectatorsButton", canvas, "Join Spectators"))
            .Set("fusionClientController", client)
            .Set("gameCode", Wire.Text("LobbyCodeText", canvas));
    }

    static void BuildGridMaker()
    {
        // This scene uses Wire.Canvas directly, so unlike the lobby scenes it has no
        // LobbyRepository.
        Transform canvas = Wire.Canvas();
        Wire.Add<MongoMapApi>("MongoMapApi");
        // The camera receives a new Vector2Reference that is not tied to any variable, unlike in
        // the game scene.
        Wire.MainCamera().gameObject.AddComponent<CameraController>().Set("mouseDisplacement", new Vector2Reference());

        // Cells (named Cell_x_y by GridController), walls (Wall_x_y, a GridCell too) and player cells.
        var mouseOver = Wire.Variable<GridCellVariable>("CurrentMouseOverGridCell");
        var clicked = Wire.Variable<GridCellVariable>("ClickedGridCell");
        Wire.Add<GridMakerController>("GridMaker")
            .Set("gridCellPrefab", CellPrefab<GridCell>("Cell", null, mouseOver, clicked, null))
            .Set("wallPrefab", CellPrefab<GridCell>("Wall", new Material("Wall"), mouseOver, clicked, null))
            .Set("playerCellPrefab", CellPrefab<GridCellPlayer>("PlayerCell", null, mouseOver, clicked, null));

        // Edit panel: new map, name, size sliders, publish/save, clear, back.
        TMP_InputField mapName = Wire.Add<TMP_InputField>("MapNameField", canvas);
        // Width and height run from 2 to 20 and start at 4, which matches the initial "WIDTH: 4"
        // and "HEIGHT: 4" labels.
        Slider width = MenuSlider("WidthSlider", canvas, 2, 20, 4);
        Slider height = MenuSlider("HeightSlider", canvas, 2, 20, 4);
        Button publish = Wire.Button("PublishButton", canvas);
        Button clear = Wire.Button("ClearButton", canvas, "Clear");
        Button back = Wire.Button("BackButton", canvas, "Back");
        var edit = Wire.Add<GridEditUIController>("GridEditUI", canvas)
            .Set("mapNameField", mapName)
            .Set("widthField", width)
            .Set("heightField", height)
            .Set("publishButton", publish)
            .Set("destroyButton", clear)
            .Set("backButton", back)
            .Set("publishButtonText", Wire.Text("PublishButtonText", publish.transform, GridMakerConstants.publish))
            .Set("widthLabel", Wire.Text("WidthLabel", canvas, "WIDTH: 4"))
            .Set("heightLabel", Wire.Text("HeightLabel", canvas, "HEIGHT: 4"));
        Wire.Button("NewMapButton", canvas, "New Map").onClick.AddListener(edit.OnGenerateClicked);
        publish.onClick.AddListener(edit.OnPublishClicked);
        clear.onClick.AddListener(edit.OnDeleteClicked);
        back.onClick.AddListener(edit.OnBackClicked);
        // The new values are discarded. Each handler is expected to read its field itself, and the
        // width and height labels are given to the controller.
        mapName.onValueChanged.AddListener(_ => edit.OnMapNameChanged());
        width.onValueChanged.AddListener(_ => edit.OnWidthChanged());
        height.onValueChanged.AddListener(_ => edit.OnHeightChanged());

        // Stored maps list: one tile a map with its edit/save and delete buttons.
        GameObject tilePrefab = Engine.CreatePrefab("MapTile");
        var tile = tilePrefab.AddComponent<ExistingMapUIController>();
        // Only the edit button gets an Image. The controller receives the edit button but not the
        // delete button.
        GameObject editButton = Engine.CreatePrefab("EditButton", tilePrefab.transform);
        editButton.AddComponent<Image>();
        Wire.PrefabText("EditButtonText", editButton.transform).text = GridMakerConstants.edit;
        editButton.AddComponent<Button>().onClick.AddListener(tile.OnEditClicked);
        GameObject deleteButton = Engine.CreatePrefab("DeleteButton", tilePrefab.transform);
        deleteButton.AddComponent<Button>().onClick.AddListener(tile.OnDeleteClicked);
        Wire.PrefabText("DeleteButtonText", deleteButton.transform).text = "DELETE";
        tile.Set("editButton", editButton.GetComponent<Button>())
            .Set("mapNameText", Wire.PrefabText("MapTileName", tilePrefab.transform))
            .Set("mapHeightAndWidth", Wire.PrefabText("MapTileSize", tilePrefab.transform));
        // The map list receives its content parent and the tile prefab it builds map tiles from.
        Wire.Add<MongoTemplateEditUIController>("MapList", canvas)
            .Set("parent", Wire.Add<RectTransform>("MapListContent", canvas))
            .Set("editTile", tile);
    }

    // ---- lobby members on other machines ----

    static readonly Dictionary<string, (string lobby, string player)> lobbyMembers = new Dictionary<string, (string, string)>();

    /// <summary>
    /// Host commands standing for lobby members on other machines (the lobby service is shared, their games are not
    /// here): `lobby` prints the lobby this game is in; `lobby host NAME` (NAME creates a lobby, prints its code);
    /// `lobby join NAME [CODE] [ROLE]` (default: this game's lobby, Player); `lobby NAME ready|notready|leave`;
    /// `lobby NAME session CODE` (NAME, hosting, publishes the session its game joined). Null when the line is not one.
    /// </summary>
    public static string LobbyCommand(string line)
    {
        // `lobby` must match exactly and in lower case, and so must the verbs that follow. A null
        // line returns null.
        string[] w = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0] != "lobby") return null;
        LobbyService service = LobbyService.Instance;
        try
        {
            // A bare `lobby` shows the repository's current lobby, or "not in a lobby" when there
            // is none or no repository.
            if (w.Length == 1) return ShowLobby(LobbyRepository.Instance?.GetLobby());
            if (w.Length >= 3 && (w[1] == "host" || w[1] == "join"))
            {
                // The member's role comes from the fourth word (w[4]) and defaults to Player. The
                // new id is a GUID written as 32 hex digits with no hyphens.
                Player player = PlayerUtils.CreateJoiningPlayer(w[2], w.Length > 4 ? w[4] : "Player");
                player.Id = Guid.NewGuid().ToString("N");
                // Hosting creates a 64-seat lobby with fixed settings. Joining uses the given
                // code, or this game's lobby code when none is given. Both block on Result, so
                // failures arrive wrapped in AggregateException.
                Lobby lobby = w[1] == "host"
                    ? service.CreateLobbyAsync("MyLobby", 64, LobbyUtil.shared.GetCreateLobbyOptions(player,
                        new LobbyObject(maxPlayer: 4, maxRound: 4, time: 60, map: "DummyMap", name: "Lobby Name", ready: "No", session: ""))).Result
                    : service.JoinLobbyByCodeAsync(w.Length > 3 ? w[3] : LobbyRepository.Instance?.GetLobbyCode(), new JoinLobbyByCodeOptions { Player = player }).Result;
                // The lobby and player ids are stored under NAME, and later `lobby NAME ...`
                // commands look them up here.
                lobbyMembers[w[2]] = (lobby.Id, player.Id);
                return $"{w[2]} {(w[1] == "host" ? "hosts" : "joined")} lobby {lobby.LobbyCode}\n";
            }
            // A name that has not hosted or joined, or a command with too few words, returns the
            // usage text.
            if (w.Length < 3 || !lobbyMembers.TryGetValue(w[1], out var member)) return "usage: lobby | lobby host NAME | lobby join NAME [CODE] [ROLE] | lobby NAME ready|notready|leave|session CODE\n";
            if (w[2] == "session" && w.Length > 3)
            {
                service.UpdateLobbyAsync(member.lobby, new UpdateLobbyOptions { Data = LobbyUtil.shared.CreateServerData(new[] { LobbyDataObjectKey.SESSION_CODE }, new[] { w[3] }) }).Wait();
                return $"{w[1]} published session {w[3]}\n";
            }
            if (w[2] == "leave") { service.RemovePlayerAsync(member.lobby, member.player).Wait(); lobbyMembers.Remove(w[1]); return $"{w[1]} left the lobby\n"; }
            // Any verb other than "ready" (notready, for example) sets the status to "No".
            var data = PlayerUtils.CreatePlayerDataKVP(PlayerDataObjectKey.READY_STATUS, w[2] == "ready" ? "Ready" : "No");
            service.UpdatePlayerAsync(member.lobby, member.player, new UpdatePlayerOptions { Data = data }).Wait();
            return $"{w[1]} is {data[PlayerDataObjectKey.READY_STATUS].Value}\n";
        }
        catch (AggregateException e) { return $"error: {e.InnerException?.Message}\n"; }
        finally { Engine.Frame(); }
    }

    /// <summary>
    /// The first line reads "lobby CODE: key=value, ...". Then each player gets an indented line of
    /// their data, with "host " in front of the player whose Id matches HostId.
    /// </summary>
    static string ShowLobby(Lobby lobby) => lobby == null ? "not in a lobby\n" :
        $"lobby {lobby.LobbyCode}: {string.Join(", ", lobby.Data.Select(d => d.Key + "=" + d.Value.Value))}\n" +
        string.Join("", lobby.Players.Select(p => $"  {(p.Id == lobby.HostId ? "host " : "")}{string.Join(", ", p.Data.Select(d => d.Key + "=" + d.Value.Value))}\n"));

    // ---- scene parts ----

    /// <summary>The lobby store, EventSystem and Canvas every lobby scene holds; returns the canvas.</summary>
    static Transform MenuCanvas()
    {
        // Each lobby scene gets its LobbyRepository from this call, before its canvas.
        Wire.Add<LobbyRepository>("LobbyRepository");
        return Wire.Canvas();
    }

    static Slider MenuSlider(string name, Transform parent, float min, float max, float value = 0)
    {
        Slider s = Wire.Add<Slider>(name, parent);
        // Whole-number sliders snap to integer values within the given range.
        s.wholeNumbers = true;
        s.maxValue = max;
        s.minValue = min;
        s.value = value;
        return s;
    }

    /// <summary>
    /// The server runner comes from Wire.PrefabChild, not from Engine.CreatePrefab as the player
    /// runner does.
    /// </summary>
    static NetworkRunner ServerRunnerPrefab() => Wire.PrefabChild<NetworkRunner>("ServerNetworkRunner");
}
