// The network scenes (gameStaging 5, game 6, testingStaging 7, testingMain 9) as their scene files would hold them,
// and the host commands that stand for the other players' machines (remote ...).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Fusion;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class SceneBuilders
{
    /// <summary>
    /// Scenes 5, 6 and 9 are registered through their GameScenes constants, while testingStaging is
    /// registered by the literal index 7. Each entry pairs an index and a scene name with the
    /// builder that creates that scene's objects.
    /// </summary>
    static void RegisterGameScenes()
    {
        Engine.RegisterScene(GameScenes.gameStaging, "gameStaging", BuildGameStaging);
        Engine.RegisterScene(GameScenes.game, "game", BuildGame);
        Engine.RegisterScene(7, "testingStaging", BuildTestingStaging);
        Engine.RegisterScene(GameScenes.testingMain, "testingMain", BuildTestingMain);
    }

    /// <summary>The NetworkRunner prefab the menus and the testing scene instantiate: the runner and its input callbacks.</summary>
    public static NetworkRunner RunnerPrefab()
    {
        // The returned runner and its FusionClientInputs sit on the same prefab object, so any
        // instance made from this runner also carries the input callbacks. The testing staging
        // scene, the main menu's client prefab and the lobby room all take their runner from here.
        GameObject go = Engine.CreatePrefab("NetworkRunner");
        go.AddComponent<FusionClientInputs>();
        return go.AddComponent<NetworkRunner>();
    }

    // ---- scenes ----

    static void BuildGameStaging()
    {
        GameObject registration = Engine.CreatePrefab("PlayerRegistration");
        // The registration prefab gets its NetworkObject inline at the next line, and the server
        // controller stores that NetworkObject. HostCommand later looks for registrations by their
        // InputAuthority when a remote player joins.
        registration.AddComponent<FusionStagingPlayerRegistration>();
        GameObject server = Wire.Obj("StagingServer");
        server.AddComponent<FusionStagingServerController>().Set("playerRegistrationPrefab", registration.AddComponent<NetworkObject>());
        // The staging server object gets its NetworkObject after its controller. It then counts as
        // a scene NetworkObject, like those made by SceneNetworkObject.
        server.AddComponent<NetworkObject>();
    }

    static void BuildTestingStaging()
    {
        // The testing staging scene holds only its controller, and the controller's one reference
        // is a player runner prefab.
        Wire.Add<TestingStagingController>("TestingStaging").Set("playerRunnerPrefab", RunnerPrefab());
    }

    static void BuildTestingMain()
    {
        // The assets made here are used only for the grid's cell prefabs in this scene. The
        // testing scene has no HUD and no player controller prefab to share them with.
        var v = new GameAssets();
        Camera camera = Wire.MainCamera();
        Transform canvas = Wire.Canvas();
        // The grid places the camera through the (disabled) TestSceneCameraController, whose inherited pan clamp would
        // pin it; the testing camera then flies it with WASD, Space, C and right-drag from the same 45-degree tilt.
        camera.transform.rotation = Quaternion.Euler(45, 0, 0);
        camera.gameObject.AddComponent<TestSceneCameraController>().enabled = false;
        // The flying testing camera moves the camera's own transform, which it receives as
        // mainTransform.
        camera.gameObject.AddComponent<TestingCameraController>().Set("mainTransform", camera.transform);
        // Pathfinding comes first, then the grid, then the scene's main controller, which is the
        // same order the game scene uses.
        SceneNetworkObject<PathfindingController>("PathfindingController");
        Grid(v);
        // The testing controller receives only a character prefab, unlike MainGameplayController,
        // which also receives player controller and wall prefabs.
        SceneNetworkObject<TestingMainController>("TestingMainController").Set("characterPrefab", CharacterPrefab());
        Console(canvas, logOverlay: false);   // its leave button needs the game scene's player controller
    }

    static void BuildGame()
    {
        // This single GameAssets instance is passed to the main controller, the camera, the HUD,
        // the end-turn button and every prefab built below. Scripts that never reference each
        // other directly share state through its variables and events.
        var v = new GameAssets();
        // Scene NetworkObjects, spawned in this order when the runner loads the scene; the HUD after them, so the
        // controller's Update publishes the turn before the HUD reads it.
        SceneNetworkObject<PathfindingController>("PathfindingController");
        Grid(v);
        // The controller receives the variables themselves: localPlayerTurn, currentPlayerTurn and
        // turnTimerValue. The EndTurn component and the HUD further down get the same variables
        // wrapped by Wire.Ref.
        MainGameplayController main = SceneNetworkObject<MainGameplayController>("MainGameplayController")
            .Set("turnDuration", StaticGameProperties.TURN_DURATION)
            .Set("localPlayerTurn", v.localPlayerTurn)
            .Set("characterPrefab", CharacterPrefab())
            .Set("playerControllerPrefab", PlayerControllerPrefab(v))
            .Set("wallPrefab", WallPrefab())
            .Set("currentPlayerTurnRef", v.currentPlayerTurn)
            .Set("turnTimerValue", v.turnTimerValue);

        // The camera reads the same right-hold displacement variable that PlayerRightClickManager
        // receives in the player controller prefab.
        Wire.MainCamera().gameObject.AddComponent<CameraController>().Set("mouseDisplacement", Wire.Ref<Vector2Reference>(v.rightHoldDisplacement));

        // HUD
        Transform canvasRoot = Wire.Canvas();
        // The HUD lives on a child of the canvas root. Its mainCanvas field, set further down, is
        // the root's Canvas and not this child's.
        Transform canvas = Wire.Obj("GameplayCanvas", canvasRoot).transform;
        var hud = canvas.gameObject.AddComponent<GameplayCanvasController>();
        // The player controller's handUpdatedEvent raises v.handUpdated, and this listener relays
        // that GameEvent to hud.UpdateHand.
        Listener(canvas.gameObject, v.handUpdated, hud.UpdateHand);
        Image theme = Wire.Add<Image>("ThemeBackground", canvas);
        TextMeshProUGUI currentPlayer = Wire.Text("CurrentPlayerText", canvas);
        TextMeshProUGUI timer = Wire.Text("TurnTimerText", canvas);
        TextMeshProUGUI stamina = Wire.Text("StaminaText", canvas);

        Button endTurnButton = Wire.Button("EndTurnButton", canvas, "End Turn");
        // This one Image is both EndTurn's endTurnBackground and the HUD's endTurnImage.
        Image endTurnImage = endTurnButton.gameObject.AddComponent<Image>();
        var endTurn = endTurnButton.gameObject.AddComponent<EndTurn>()
            .Set("cellCount", Wire.Ref<IntegerReference>(v.validCellsCount))
            .Set("cardCount", Wire.Ref<IntegerReference>(v.validCardsCount))
            .Set("isLocalPlayerTurn", Wire.Ref<BoolReference>(v.localPlayerTurn))
            .Set("endTurnButton", endTurnButton)
            .Set("endTurnBackground", endTurnImage);
        // A click on the button goes to EndTurn.EndTurnPressed, which holds endTurnEvent, set
        // below. The event runs main.EndTurn and then raises TurnEnded, and TurnEnded reaches
        // selection.TurnEndResponse in the player controller prefab.
        endTurnButton.onClick.AddListener(endTurn.EndTurnPressed);
        // The event is built at runtime, and its listeners run in the order they were added. The
        // main controller ends the turn before TurnEnded is raised.
        UnityEvent endTurnEvent = new UnityEvent();
        endTurnEvent.AddListener(main.EndTurn);
        endTurnEvent.AddListener(v.turnEnded.Raise);
        endTurn.Set("endTurnEvent", endTurnEvent);
        // ForceEndTurn enters the same EndTurnPressed path as a click. The player controller
        // prefab raises it when its own player's turn is forced to end.
        Listener(endTurnButton.gameObject, v.forceEndTurn, endTurn.EndTurnPressed);

        GameObject toast = Wire.Obj("Toast", canvas);
        TextMeshProUGUI toastText = Wire.Text("ToastText", toast.transform);
        // The toast starts inactive. The HUD receives both its text box and its GameObject to fill
        // and show it.
        toast.SetActive(false);

        // Hand, initial-selection and player slots number 7, 3 and 4, with x spacing of 100, 150
        // and 200. Hand slot 6, for example, sits at x = 6 * 100 = 600. The seven hand slots match
        // the seven entries of HandGreenlight.
        hud.Set("mainCanvas", canvasRoot.GetComponent<Canvas>())
            .Set("currentPlayerText", currentPlayer)
            .Set("turnTimer", timer)
            .Set("currentStaminaText", stamina)
            .Set("endTurnImage", endTurnImage)
            .Set("endTurnButton", endTurnButton)
            .Set("canvasThemeBackgrounds", new[] { theme })
            .Set("cardPositionArray", Slots("Hand", "HandSlot_", 7, canvas, 100))
            .Set("initialSelectionCardPositionArray", Slots("InitialSelection", "InitialSlot_", 3, canvas, 150))
            .Set("playerCardPositionArray", Slots("Players", "PlayerSlot_", 4, canvas, 200))
            .Set("cardTemplatePrefab", CardPrefab("UnitCard", CardType.Unit, v))
            .Set("actionCardTemplatePrefab", CardPrefab("ActionCard", CardType.Action, v))
            .Set("playerCardTemplatePrefab", PlayerCardPrefab())
            .Set("cardIds", Wire.Ref<IntegerArrayReference>(v.handIds))
            .Set("cardPositions", Wire.Ref<IntegerArrayReference>(v.handPositions))
            .Set("toastTextBox", toastText)
            .Set("toastGameObject", toast)
            .Set("currentPlayer", Wire.Ref<PlayerRefReference>(v.currentPlayerTurn))
            .Set("turnTimerValue", Wire.Ref<FloatReference>(v.turnTimerValue));

        // The game scene's console includes the log overlay and its leave button, because the
        // overlay defaults to on.
        Console(canvasRoot);
    }

    // ---- scene parts ----

    static T SceneNetworkObject<T>(string name) where T : NetworkBehaviour
    {
        // The NetworkObject is added before the behaviour, so the behaviour sits on a networked
        // object. BuildGame's call order sets the order in which these objects spawn.
        GameObject go = Wire.Obj(name);
        go.AddComponent<NetworkObject>();
        return go.AddComponent<T>();
    }

    /// <summary>The grid (cells and player cells built from prefabs; the game spawns its walls as NetworkObjects).</summary>
    static GridGameplayController Grid(GameAssets v) =>
        SceneNetworkObject<GridGameplayController>("GridGameplayController")
            .Set("gridCellPrefab", CellPrefab<GridCell>("Cell", null, v.mouseOverCell, v.clickedCell, v.gridCellClicked))
            .Set("playerCellPrefab", CellPrefab<GridCellPlayer>("PlayerCell", null, v.mouseOverCell, v.clickedCell, v.gridCellClicked));

    /// <summary>Host console (Y, type, Return) and, with logOverlay, the log overlay (U) with its leave button.</summary>
    static void Console(Transform canvas, bool logOverlay = true)
    {
        // The console object itself is the UIElement that ConsoleCommands receives. Its background
        // and input field are children of that object.
        GameObject console = Wire.Obj("Console", canvas);
        Image background = Wire.Add<Image>("ConsoleBackground", console.transform);
        TMP_InputField input = Wire.Add<TMP_InputField>("ConsoleInput", console.transform);
        console.AddComponent<ConsoleCommands>()
            .Set("UIElement", console)
            .Set("inputField", input)
            .Set("consoleCommandBackground", background);
        // Without the overlay, no ConsolePrint exists, so there is no log panel and no leave
        // button.
        if (!logOverlay) return;

        Image panel = Wire.Add<Image>("LogPanel", console.transform);
        TextMeshProUGUI log = Wire.Text("LogText", console.transform);
        ConsolePrint print = console.AddComponent<ConsolePrint>();
        // The leave button is wired to ReturnToMenu when it is created, before ConsolePrint's
        // fields are set.
        Button leave = Wire.Button("LeaveButton", console.transform, "Return to menu", print.ReturnToMenu);
        print.Set("text", log).Set("imgGO", panel.gameObject).Set("textGO", log.gameObject).Set("buttonGO", leave.gameObject);
        // The panel, the text and the leave button all start inactive.
        foreach (GameObject go in new[] { panel.gameObject, log.gameObject, leave.gameObject }) go.SetActive(false);
    }

    /// <summary>
    /// The slots sit under one group object. Each slot's world x is its index times the spacing,
    /// with y and z at zero. For count 3 and spacing 150 this gives InitialSlot_0 at 0,
    /// InitialSlot_1 at 150 and InitialSlot_2 at 300.
    /// </summary>
    static GameObject[] Slots(string group, string prefix, int count, Transform canvas, float spacing)
    {
        Transform parent = Wire.Obj(group, canvas).transform;
        return Enumerable.Range(0, count).Select(i =>
        {
            GameObject slot = Wire.Obj(prefix + i, parent);
            slot.transform.position = new Vector3(i * spacing, 0, 0);
            return slot;
        }).ToArray();
    }

    static GameEventListener Listener(GameObject go, GameEvent gameEvent, UnityAction response)
    {
        var listener = go.AddComponent<GameEventListener>();
        // The listener's Event and Response are set in code, so its response is a runtime listener
        // and not a serialized one.
        listener.Event = gameEvent;
        listener.Response.AddListener(response);
        return listener;
    }

    // ---- prefabs ----

    /// <summary>The player's gameplay controller with its input (selection, right click) and their event links.</summary>
    static NetworkObject PlayerControllerPrefab(GameAssets v)
    {
        GameObject go = Engine.CreatePrefab("PlayerController");
        // The selection and right-click managers are both given this NetworkObject. The method
        // returns it, and MainGameplayController stores it as playerControllerPrefab.
        NetworkObject networkObject = go.AddComponent<NetworkObject>();
        var controller = go.AddComponent<FusionGameplayPlayerController>();
        // Selection receives the selection variables directly. Card prefabs read hasSelection,
        // selectedUnit, selectedCardIndex and handGreenlight through Wire.Ref wrappers.
        var selection = go.AddComponent<PlayerSelectionManager>()
            .Set("playerNetworkObject", networkObject)
            .Set("currentMouseOver", Wire.Ref<GridCellReference>(v.mouseOverCell))
            .Set("hasSelection", v.hasSelection)
            .Set("selectedUnitGamObject", v.selectedUnit)
            .Set("selectedCardIndex", v.selectedCardIndex)
            .Set("handGreenlightArray", v.handGreenlight)
            .Set("isAwaitingAcknowledge", v.awaitingAcknowledge)
            .Set("isLocalPlayerTurn", Wire.Ref<BoolReference>(v.localPlayerTurn))
            .Set("validCardsCount", v.validCardsCount)
            .Set("validCellsCount", v.validCellsCount)
            .Set("thisPlayer", controller);
        // A right click reaches selection.RightClickResponse through this event. The same manager
        // also receives the right-hold displacement variable that the camera reads.
        UnityEvent rightClick = new UnityEvent();
        rightClick.AddListener(selection.RightClickResponse);
        go.AddComponent<PlayerRightClickManager>()
            .Set("playerNetworkObject", networkObject)
            .Set("rightHoldDisplacement", v.rightHoldDisplacement)
            .Set("rightClickEvent", rightClick);

        UnityEvent handUpdated = new UnityEvent(), endTurn = new UnityEvent(), acknowledge = new UnityEvent();
        // The controller's hand update is relayed to the scene-wide HandUpdated event, which the
        // HUD listens to.
        handUpdated.AddListener(v.handUpdated.Raise);
        // RPC_ForceEndTurn (the turn timer ran out) reaches the player's own machine, whose end-turn path ends its turn;
        // for a player of another machine (no input authority here) the host does that machine's part.
        endTurn.AddListener(() =>
        {
            if (networkObject.HasInputAuthority) v.forceEndTurn.Raise();
            else MainGameplayController.Instance.RPC_EndTurn(networkObject.InputAuthority);
        });
        // The server's acknowledgement reaches the player like a network message: in the frame after the request
        // (RPCs are plain calls here, and the selection code sets its wait flag after sending the request).
        acknowledge.AddListener(() => { if (networkObject.HasInputAuthority) SynchronizationContext.Current.Post(_ => selection.Acknowledge(), null); });
        // The hand ids and positions go in as variables here. The HUD reads them through
        // references as cardIds and cardPositions.
        controller.Set("isLocalPlayerTurn", Wire.Ref<BoolReference>(v.localPlayerTurn))
            .Set("handIds", v.handIds)
            .Set("handPositions", v.handPositions)
            .Set("handUpdatedEvent", handUpdated)
            .Set("endTurnEvent", endTurn)
            .Set("acknowledgeEvent", acknowledge);

        // The grid cells set ClickedGridCell and raise GridCellClicked. The listener passes the
        // variable itself, not its current value, to the selection manager.
        Listener(go, v.gridCellClicked, () => selection.GridCellClickedResponse(v.clickedCell));
        // A card writes its index into CardClickedValue before raising CardClicked. Selection then
        // receives that variable.
        Listener(go, v.cardClicked, () => selection.CardClickedResponse(v.cardClickedValue));
        Listener(go, v.turnEnded, selection.TurnEndResponse);
        return networkObject;
    }

    /// <summary>A unit: networked controller, transform, animated model and its stat labels.</summary>
    static NetworkObject CharacterPrefab()
    {
        GameObject go = Engine.CreatePrefab("Character");
        NetworkObject networkObject = go.AddComponent<NetworkObject>();
        NetworkTransform networkTransform = go.AddComponent<NetworkTransform>();
        var character = go.AddComponent<WelbevexCharacterController>();

        // The model is a child object. The controller gets its transform and Animator separately
        // from the root's NetworkTransform.
        GameObject model = Engine.CreatePrefab("Model", go.transform);
        MeshRenderer body = model.AddComponent<MeshRenderer>();
        body.sharedMaterial = new Material("Character");
        // These seven named clips are used twice: once in the animator controller's clip list and
        // once as the controller's defaultClipRefs.
        AnimationClip[] clips = new[] { "Idle Generic", "Move Generic", "Attack Generic", "Special Generic", "Hurt Generic", "Death Generic", "Entry Generic" }
            .Select(n => new AnimationClip { name = n }).ToArray();
        Animator animator = model.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController { name = "Character", animationClips = clips };

        // The labels object is a child of the character and holds a reference back to it. Its four
        // TextMeshPro values and the name background are grandchildren under the labels.
        var labels = Wire.PrefabChild<WelbevexInterface>("UnitLabels", go.transform);
        MeshRenderer nameBackground = Wire.PrefabChild<MeshRenderer>("UnitNameBackground", labels.transform);
        nameBackground.sharedMaterial = new Material("NameBackground");
        labels.Set("character", character)
            .Set("nameValue", Wire.PrefabChild<TextMeshPro>("UnitName", labels.transform))
            .Set("attackDamageValue", Wire.PrefabChild<TextMeshPro>("UnitAttack", labels.transform))
            .Set("attackRangeValue", Wire.PrefabChild<TextMeshPro>("UnitRange", labels.transform))
            .Set("healthValue", Wire.PrefabChild<TextMeshPro>("UnitHealth", labels.transform))
            .Set("nameBackgroundMesh", nameBackground);

        character.Set("characterRenderer", body)
            .Set("interfaceController", labels)
            .Set("welbevexNetworkTransform", networkTransform)
            .Set("welbevexModel", model.transform)
            .Set("welbevexAnimator", animator)
            .Set("defaultClipRefs", clips);
        return networkObject;
    }

    static NetworkObject WallPrefab()
    {
        // The main controller receives this wall as wallPrefab. Walls are NetworkObjects in the
        // game scene, not grid cells as in the grid maker.
        GameObject go = Engine.CreatePrefab("Wall");
        go.AddComponent<MeshRenderer>().sharedMaterial = new Material("Wall");
        return go.AddComponent<NetworkObject>();
    }

    /// <summary>A hand card template (unit or action): texts, art, greenlight, and its button raising CardClicked.</summary>
    static GameObject CardPrefab(string name, CardType type, GameAssets v)
    {
        GameObject go = Engine.CreatePrefab(name);
        var card = go.AddComponent<CardInterface>();
        Button button = go.AddComponent<Button>();
        // A click on the card runs ButtonResponse. The card holds cardClickedEvent, which raises
        // CardClicked, and PlayerControllerPrefab's listener hands CardClickedValue to the
        // selection manager.
        button.onClick.AddListener(card.ButtonResponse);
        UnityEvent clicked = new UnityEvent();
        clicked.AddListener(v.cardClicked.Raise);
        Image art = Wire.PrefabChild<Image>("CardArt", go.transform);
        card.Set("cardInterfaceType", type)
            .Set("cardLevelTextLabel", Wire.PrefabText("CardCost", go.transform))
            .Set("cardNameTextLabel", Wire.PrefabText("CardName", go.transform))
            .Set("cardClassTextLabel", Wire.PrefabText("CardClass", go.transform))
            .Set("cardDescriptionTextLabel", Wire.PrefabText("CardText", go.transform))
            .Set("cardGraphicImage", art)
            .Set("cardButton", button)
            .Set("greenlight", Wire.PrefabChild<Image>("CardGreenlight", go.transform))
            .Set("graphic", art.gameObject)
            .Set("isLocalPlayerTurn", Wire.Ref<BoolReference>(v.localPlayerTurn))
            .Set("cardClickedEvent", clicked)
            .Set("cardClickedValue", v.cardClickedValue)
            .Set("playerHasSelection", Wire.Ref<BoolReference>(v.hasSelection))
            .Set("playerSelectedGameObject", Wire.Ref<GameObjectReference>(v.selectedUnit))
            .Set("playerSelectedCardIndex", Wire.Ref<IntegerReference>(v.selectedCardIndex))
            .Set("cardHighlight", Wire.Ref<IntegerArrayReference>(v.handGreenlight));
        // Only unit cards get attack, range, health and movement labels. Action card prefabs lack
        // those children, and their fields stay unset.
        if (type == CardType.Unit)
        {
            card.Set("cardAttackTextLabel", Wire.PrefabText("CardAttack", go.transform))
                .Set("cardAttackRangeTextLabel", Wire.PrefabText("CardRange", go.transform))
                .Set("cardHealthTextLabel", Wire.PrefabText("CardHealth", go.transform))
                .Set("cardMovementRangeTextLabel", Wire.PrefabText("CardMove", go.transform));
        }
        return go;
    }

    /// <summary>A player's HUD card; its button forwards the click to the player's cell.</summary>
    static GameObject PlayerCardPrefab()
    {
        GameObject go = Engine.CreatePrefab("PlayerCard");
        // The avatar sprites are created empty, with only a name. The card's click goes to
        // PlayerCardPrefab's own PlayerCardClicked.
        var card = go.AddComponent<PlayerCardInterface>();
        Button button = go.AddComponent<Button>();
        button.onClick.AddListener(card.PlayerCardClicked);
        card.Set("handCount", Wire.PrefabText("PlayerHandCount", go.transform))
            .Set("deckCount", Wire.PrefabText("PlayerDeckCount", go.transform))
            .Set("staminaCount", Wire.PrefabText("PlayerStamina", go.transform))
            .Set("playerName", Wire.PrefabText("PlayerName", go.transform))
            .Set("avatarBackgroundGraphic", Wire.PrefabChild<Image>("AvatarBackground", go.transform))
            .Set("avatarBackground", new Sprite { name = "AvatarBackground" })
            .Set("avatarGraphic", Wire.PrefabChild<Image>("Avatar", go.transform))
            .Set("avatar", new Sprite { name = "Avatar" })
            .Set("avatarIndicator", Wire.PrefabChild<Image>("AvatarIndicator", go.transform))
            .Set("button", button)
            .Set("greenlight", Wire.PrefabChild<Image>("PlayerGreenlight", go.transform))
            .Set("avatarFrame", Wire.PrefabChild<Image>("AvatarFrame", go.transform));
        return go;
    }

    /// <summary>The ScriptableObject assets one game scene shares between its scripts and prefabs.</summary>
    class GameAssets
    {
        /// <summary>
        /// Each field is created once per GameAssets instance, and each build of the game or
        /// testing scene makes its own instance.
        /// </summary>
        public readonly BoolVariable localPlayerTurn = Wire.Variable<BoolVariable>("IsLocalPlayerTurn");
        public readonly PlayerRefVariable currentPlayerTurn = Wire.Variable<PlayerRefVariable>("CurrentPlayerTurn");
        public readonly FloatVariable turnTimerValue = Wire.Variable<FloatVariable>("TurnTimerValue");
        /// <summary>
        /// The hand arrays start with zero entries, while HandGreenlight starts with seven zeros,
        /// one for each hand slot.
        /// </summary>
        public readonly IntegerArrayVariable handIds = IntArray("HandIds", 0);
        public readonly IntegerArrayVariable handPositions = IntArray("HandPositions", 0);
        public readonly IntegerArrayVariable handGreenlight = IntArray("HandGreenlight", 7);
        public readonly BoolVariable hasSelection = Wire.Variable<BoolVariable>("HasSelection");
        public readonly GameObjectVariable selectedUnit = Wire.Variable<GameObjectVariable>("SelectedUnit");
        public readonly IntegerVariable selectedCardIndex = Wire.Variable<IntegerVariable>("SelectedCardIndex");
        public readonly BoolVariable awaitingAcknowledge = Wire.Variable<BoolVariable>("IsAwaitingAcknowledge");
        public readonly IntegerVariable validCardsCount = Wire.Variable<IntegerVariable>("ValidCardsCount");
        public readonly IntegerVariable validCellsCount = Wire.Variable<IntegerVariable>("ValidCellsCount");
        public readonly IntegerVariable cardClickedValue = Wire.Variable<IntegerVariable>("CardClickedValue");
        public readonly GridCellVariable mouseOverCell = Wire.Variable<GridCellVariable>("CurrentMouseOverGridCell");
        public readonly GridCellVariable clickedCell = Wire.Variable<GridCellVariable>("ClickedGridCell");
        public readonly Vector2Variable rightHoldDisplacement = Wire.Variable<Vector2Variable>("RightHoldDisplacement");
        public readonly GameEvent gridCellClicked = Wire.Variable<GameEvent>("GridCellClicked");
        public readonly GameEvent cardClicked = Wire.Variable<GameEvent>("CardClicked");
        public readonly GameEvent handUpdated = Wire.Variable<GameEvent>("HandUpdated");
        public readonly GameEvent forceEndTurn = Wire.Variable<GameEvent>("ForceEndTurn");
        public readonly GameEvent turnEnded = Wire.Variable<GameEvent>("TurnEnded");

        /// <summary>
        /// The constructor body runs after every field initializer, so selectedCardIndex already
        /// exists here and starts at -1 instead of the default 0.
        /// </summary>
        public GameAssets() => selectedCardIndex.Value = -1;

        static IntegerArrayVariable IntArray(string name, int length)
        {
            // The array replaces the variable's value, so each IntegerArrayVariable starts with
            // its own int array of the given length.
            var v = Wire.Variable<IntegerArrayVariable>(name);
            v.Value = new int[length];
            return v;
        }
    }

    // ---- host commands: the other players' machines ----

    private static readonly Dictionary<string, PlayerRef> remotes = new Dictionary<string, PlayerRef>(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Only `remote join` sets this field. A command naming another remote player uses that name
    /// once without changing which player is the default.
    /// </summary>
    private static string lastRemote;

    /// <summary>
    /// `remote join NAME [LOBBYCOUNT]`: a player of another machine joins the running session and registers with the
    /// staging server as NAME (LOBBYCOUNT when that player is the lobby host). Then `remote [NAME] VERB`: ready, endturn,
    /// hand, leave, or `rpc METHOD ARG...` (an RPC of that player's FusionGameplayPlayerController or of the
    /// MainGameplayController; args: me = that player, x,y = a cell, x,y;x,y = cells, - = no cells, an action key).
    /// Null when the line is not a host command.
    /// </summary>
    public static string HostCommand(string line)
    {
        // Lobby commands are checked first. Only a line that LobbyCommand returns null for is
        // treated as a possible `remote` command.
        string lobbyReply = LobbyCommand(line);
        if (lobbyReply != null) return lobbyReply;
        // Splitting with a null separator array splits on whitespace, and empty entries are
        // dropped. A null line becomes an empty array and returns null.
        string[] words = (line ?? "").Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        // `remote` is matched case-insensitively, unlike LobbyCommand's exact match on `lobby`.
        if (words.Length == 0 || !words[0].Equals("remote", StringComparison.OrdinalIgnoreCase)) return null;
        // Engine.Frame runs once after Remote, whether it returns or throws. The two earlier
        // returns leave before the try, so they skip this frame, but LobbyCommand runs its own.
        try
        {
            return Remote(words.Skip(1).ToList()) + "\n";
        }
        catch (Exception e)
        {
            // Calls made through MethodInfo.Invoke wrap the method's own exception in a
            // TargetInvocationException. The inner exception is logged and reported so the reply
            // shows the RPC's real message.
            Exception inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
            Debug.LogException(inner);
            return $"error: {inner.Message}\n";
        }
        finally { Engine.Frame(); }
    }

    static string Remote(List<string> args)
    {
        const string usage = "usage: remote join NAME [LOBBYCOUNT] | remote [NAME] ready|endturn|hand|leave|rpc METHOD ARG... (ARG: me, N, x,y, x,y;x,y, -, MOVEMENT|ATTACK|SPECIAL)";
        // Every command needs a runner for which IsServer is true. The first such instance in
        // NetworkRunner.Instances is used.
        NetworkRunner runner = NetworkRunner.Instances.FirstOrDefault(r => r.IsServer);
        if (runner == null) return "no running session";
        if (args.Count >= 2 && args[0].Equals("join", StringComparison.OrdinalIgnoreCase))
        {
            // LOBBYCOUNT is parsed with the invariant culture and defaults to 0 when absent. A
            // value that is not a number throws, and HostCommand reports it.
            int count = args.Count > 2 ? int.Parse(args[2], CultureInfo.InvariantCulture) : 0;
            PlayerRef joined = runner.AddRemotePlayer();
            // The dictionary ignores case, so joining again as "Alice" after "alice" overwrites
            // the same entry with the new PlayerRef.
            remotes[args[1]] = joined;
            lastRemote = args[1];
            // The player's registration is the one whose InputAuthority is the new PlayerRef. When
            // none is found, the player stays joined but unregistered.
            var registration = UnityEngine.Object.FindObjectsOfType<FusionStagingPlayerRegistration>().FirstOrDefault(r => r.Object.InputAuthority == joined);
            if (registration == null) return $"{args[1]} joined as {joined} (no staging registration to register with)";
            registration.RPC_RegisterPlayer(args[1], Role.Player, count);
            return $"{args[1]} joined as {joined} and registered";
        }
        // The first word counts as a name only if it is a joined remote and is removed. For
        // example, `remote bob ready` uses bob, while `remote ready` uses the last player who
        // joined.
        string name = args.Count > 0 && remotes.ContainsKey(args[0]) ? args[0] : lastRemote;
        if (args.Count > 0 && remotes.ContainsKey(args[0])) args.RemoveAt(0);
        if (name == null || args.Count == 0) return name == null ? "no remote player: remote join NAME first" : usage;
        PlayerRef me = remotes[name];
        MainGameplayController main = MainGameplayController.Instance;
        // Only `leave` works outside the game scene. Every other verb, even one that turns out to
        // be unknown, gets this reply while MainGameplayController.Instance is null.
        if (main == null && args[0].ToLowerInvariant() != "leave") return "the game scene is not running";
        // The controller is null when no player controller with this PlayerRef as input authority
        // exists. Only `hand` and `rpc` use it.
        FusionGameplayPlayerController controller = UnityEngine.Object.FindObjectsOfType<FusionGameplayPlayerController>()
            .FirstOrDefault(c => c.Object != null && c.Object.InputAuthority == me);
        switch (args[0].ToLowerInvariant())
        {
            case "ready": main.RPC_PlayerControllerReadyCheck(me); return $"{name} is ready";
            case "endturn": main.RPC_EndTurn(me); return $"{name} ends the turn";
            case "leave": runner.Disconnect(me); remotes.Remove(name); return $"{name} left";
            case "hand":
                if (controller == null) return $"{name} has no player controller";
                // An id of 0 is shown as an empty slot. For example, a hand of [12, 0] prints as
                // "0: 12 NAME, 1: -", where NAME comes from CardModel.
                var hand = controller.PlayerHand.ToArray().Select((id, i) => id == 0 ? $"{i}: -" : $"{i}: {id} {CardModel.GetCardData(id).Name}");
                // Only characters of this controller's Faction are listed, with their grid
                // position, health and stamina.
                var units = PathfindingController.Instance.FindAllCharactersPrimitive()
                    .Select(gp => (gp, unit: PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(gp).WelbevexCharacterController))
                    .Where(u => u.unit != null && u.unit.Faction == controller.Faction)
                    .Select(u => $"{u.unit.Name} at {u.gp.x},{u.gp.y} health {u.unit.CurrentHealth} stamina {u.unit.CurrentStamina}");
                return $"{name} {me} stamina {controller.CurrentStamina}/{controller.MaxStamina} deck {controller.CurrentDeckSize} hand [{string.Join(", ", hand)}] units [{string.Join(", ", units)}]";
            case "rpc":
                if (args.Count < 2) return usage;
                // The player's controller is tried first. MainGameplayController is used only when
                // the controller is missing or has no RPC of that name.
                object target = controller != null && FindMethod(controller, args[1]) != null ? controller : main;
                MethodInfo method = target == null ? null : FindMethod(target, args[1]);
                if (method == null) return $"no method {args[1]}";
                ParameterInfo[] parameters = method.GetParameters();
                // A call with the wrong number of arguments returns the method's signature
                // instead, so `remote rpc METHOD` alone lists the parameters it expects.
                if (args.Count - 2 != parameters.Length)
                    return $"{method.Name}({string.Join(", ", parameters.Select(p => p.ParameterType.Name + " " + p.Name))})";
                // Each argument is converted for its parameter's type, with me set to the
                // commanding player. Any parse error throws before the RPC is invoked.
                object[] values = parameters.Select((p, i) => Parse(args[i + 2], p.ParameterType, me)).ToArray();
                method.Invoke(target, values);
                return $"{name} called {method.Name}";
            default: return usage;
        }
    }

    /// <summary>An RPC of the target by name, with or without its RPC_ prefix (a player's requests are RPCs).</summary>
    static MethodInfo FindMethod(object target, string name) =>
        target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.IsDefined(typeof(RpcAttribute), true)
                && (m.Name.Equals(name, StringComparison.OrdinalIgnoreCase) || m.Name.Equals("RPC_" + name, StringComparison.OrdinalIgnoreCase)));

    /// <summary>
    /// The type checks run in order, and Convert.ChangeType handles any type not matched above. For
    /// example, "5" becomes an int and "true" becomes a bool.
    /// </summary>
    static object Parse(string s, Type type, PlayerRef me)
    {
        // The number is taken as shown in a PlayerRef's text and reduced by one. For example, "3"
        // becomes (PlayerRef)2.
        if (type == typeof(PlayerRef)) return s.Equals("me", StringComparison.OrdinalIgnoreCase) ? me : (PlayerRef)(int.Parse(s, CultureInfo.InvariantCulture) - 1);   // N as shown: [Player:N]
        if (type == typeof(GridPositionFusion)) return Cell(s);
        // Cells are separated by ';'. "1,2;3,4" becomes two positions, and "-" becomes an empty
        // array.
        if (type == typeof(GridPositionFusion[])) return s == "-" ? new GridPositionFusion[0] : s.Split(';').Select(Cell).ToArray();
        if (type == typeof(NetworkObject))
            return s == "-" ? null : PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(Cell(s))).WelbevexCharacterController?.Object;
        // The key is parsed ignoring case, so "attack" and "ATTACK" both match.
        if (type == typeof(WelbevexActionNetworkStruct)) return new WelbevexActionNetworkStruct(Enum.Parse<ActionKeys>(s, true));
        if (type.IsEnum) return Enum.Parse(type, s, true);
        return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
    }

    static GridPositionFusion Cell(string s)
    {
        // "3,4" becomes x 3 and y 4. Parts after the second are ignored, and a string without a
        // comma throws, which HostCommand reports as an error.
        string[] xy = s.Split(',');
        return new GridPositionFusion(new GridPosition(int.Parse(xy[0], CultureInfo.InvariantCulture), int.Parse(xy[1], CultureInfo.InvariantCulture)));
    }
}
