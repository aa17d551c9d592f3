/*
 * Drives the gameplay HUD as a singleton MonoBehaviour. Each frame it first finishes any wiring
 * still pending: player cards once PathfindingController exists, and network callbacks and theme
 * colours once the local FusionGameplayPlayerController exists. It then refreshes the player name,
 * turn timer and stamina text at most every updateCavnasCooldown seconds. Hand cards are built
 * once in Start, and UpdateHand shows and orders them from the shared cardIds and cardPositions
 * arrays. When the runner reports that a player left, that player's card is hidden, and queued
 * toasts are shown one at a time for their own durations.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Fusion;
using System;
using UnityEngine.SocialPlatforms;

public class GameplayCanvasController : MonoBehaviour, INetworkRunnerCallbacks
{
    /// <summary>
    /// Set by the first instance to run Start; any later instance destroys its own GameObject and
    /// leaves this unchanged.
    /// </summary>
    public static GameplayCanvasController Instance { get; private set; }
    /// <summary>
    /// Holds the earliest Time.time at which UpdateCanvas may run again; with a cooldown of 0.05
    /// the text refreshes at most about 20 times per second.
    /// </summary>
    private float updateCanvasTimestamp = 0;
    private float updateCavnasCooldown = 0.05f;

    //Canvas UI members
    [SerializeField] Canvas mainCanvas;
    [SerializeField] TextMeshProUGUI currentPlayerText;
    [SerializeField] TextMeshProUGUI turnTimer;
    [SerializeField] TextMeshProUGUI currentStaminaText;
    [SerializeField] Image endTurnImage;
    [SerializeField] Button endTurnButton;
    [SerializeField] Image[] canvasThemeBackgrounds;

    //Cards
    [SerializeField] GameObject[] cardPositionArray;
    [SerializeField] GameObject[] initialSelectionCardPositionArray;
    [SerializeField] GameObject[] playerCardPositionArray;
    [SerializeField] GameObject cardTemplatePrefab;
    [SerializeField] GameObject actionCardTemplatePrefab;
    [SerializeField] GameObject playerCardTemplatePrefab;

    /// <summary>
    /// cardIds and cardPositions are read together by UpdateHand: entry i gives hand slot i its
    /// card id (0 means empty) and its display position.
    /// </summary>
    [SerializeField] IntegerArrayReference cardIds;
    [SerializeField] IntegerArrayReference cardPositions;
    /// <summary>
    /// Holds one entry per cardPositionArray slot, built in Start, and UpdateHand indexes it with
    /// the same slot indices as cardIds.
    /// </summary>
    private HandCard[] handCards;

    private PlayerCardInterface[] playerCards;
    /// <summary>
    /// Makes InstantiatePlayerCards run only once, on the first frame where
    /// PathfindingController.Instance exists.
    /// </summary>
    private bool playerCardsInitialized = false;

    //Toast Notifications
    private float toastTimestamp = 0;
    [SerializeField] TextMeshProUGUI toastTextBox;
    [SerializeField] GameObject toastGameObject;
    /// <summary>
    /// Toasts are queued in order, and Update only dequeues the next one after the current toast's
    /// time has run out.
    /// </summary>
    private Queue<ToastData> toastQueue = new Queue<ToastData>();

    //Player status
    [SerializeField] PlayerRefReference currentPlayer;
    [SerializeField] FloatReference turnTimerValue;
    /// <summary>
    /// These cache whose turn is shown, so UpdateCanvas searches the grid only when
    /// currentPlayer.Value differs from the cached ref.
    /// </summary>
    private PlayerRef previousKnownPlayerRef;
    private FusionGameplayPlayerController previouslyKnownPlayer;

    //Callbacks
    private bool callbackAttached = false;

    private bool canvasInitialized = false;

    private void Start()
    {
        // The singleton check runs before InstantiateCards, so a duplicate is destroyed without
        // building any hand cards.
        if (Instance != null)
        {
            Debug.Log("More that one MainGameplayController");
            Destroy(gameObject);
            return;
        }
        else
            Instance = this;

        // Setting the timestamp to the current time lets the first Update refresh the canvas at
        // once.
        updateCanvasTimestamp = Time.time;
        InstantiateCards();
    }

    private void Update()
    {


        if (!playerCardsInitialized)
        {
            if (PathfindingController.Instance != null)
            {
                InstantiatePlayerCards();
                playerCardsInitialized = true;
            }
        }

        if (!callbackAttached)
        {
            if (FusionGameplayPlayerController.Instance != null)
            {
                // Registers this object with the runner so that OnPlayerLeft gets called, and
                // callbackAttached keeps it from being registered twice.
                FusionGameplayPlayerController.Instance.Runner.AddCallbacks(this);
                callbackAttached = true;
            }
        }

        if (!canvasInitialized)
        {
            if (FusionGameplayPlayerController.Instance != null)
            {
                Color themeColor = FusionGameplayPlayerController.Instance.PlayerAssociatedColor;
                foreach (Image background in canvasThemeBackgrounds)
                {
                    background.color = themeColor;
                }
            }
        }

        // Throttles the refresh: if it runs at Time.time 10.00, the next refresh is due at 10.05.
        if (updateCanvasTimestamp <= Time.time)
        {
            UpdateCanvas();
            updateCanvasTimestamp = Time.time + updateCavnasCooldown;
        }

        // Tab only hides or shows the canvas; Update keeps running, so the data is current when it
        // is shown again.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            mainCanvas.enabled = !mainCanvas.enabled;
        }

        // When the current toast expires, the box is hidden first and only reopened if another
        // toast is waiting. For example, "A" queued for 2 seconds at time 5 stays up until 7, and
        // then the next toast takes its place.
        if (toastTimestamp < Time.time)
        {
            toastGameObject.SetActive(false);

            if (toastQueue.Count > 0)
            {
                ToastData nextToast = toastQueue.Dequeue();

                toastTimestamp = Time.time + nextToast.Duration;
                toastTextBox.text = $"Toast:\n{nextToast.Message}";
                toastGameObject.SetActive(true);
            }
        }
    }

    

    //Handles current player, turn timer and stamina text update.
    private void UpdateCanvas()
    {
        if (PathfindingController.Instance == null)
            return;

        // When the turn changes, every player grid position is checked until one holds a network
        // object whose InputAuthority is the current player.
        if (previousKnownPlayerRef != currentPlayer.Value)
        {

            List<GridPosition> playerPositionList = PathfindingController.Instance.FindAllPlayersPrimitive();
            bool found = false;

            foreach (var position in playerPositionList)
            {
                var references = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(position);

                if (references.NetworkObjectReference.InputAuthority == currentPlayer.Value)
                {
                    previousKnownPlayerRef = references.FusionGameplayPlayerController.PlayerRef;
                    previouslyKnownPlayer = references.FusionGameplayPlayerController;
                    found = true;
                    break;
                }
            }

            // The cache is left unchanged here, so the scan is repeated on the next refresh about
            // 0.05 seconds later.
            if (!found)
            {
                Debug.Log("Couldn't find the player on the PlayerGridPositions specified by the scriptable object");
                return;
            }
        }

        if (previouslyKnownPlayer == null) return;
        var currPlayer = previouslyKnownPlayer;
        string playerName = "YOU!";
        // Shows "YOU!" when the cached player is the local controller, and otherwise shows that
        // player's synced name.
        if (FusionGameplayPlayerController.Instance == null || previouslyKnownPlayer != FusionGameplayPlayerController.Instance)
        {
            playerName = currPlayer.PlayerName.Value;
        }

        currentPlayerText.text = $"{playerName}";

        //Timer
        turnTimer.text = $"{(int)turnTimerValue.Value} seconds";

        //stamina
        currentStaminaText.text = $"{currPlayer.CurrentStamina}";
    }

    public void InstantiateCards()
    {
        // Each slot gets both a unit card and an action card parented to the slot, both hidden at
        // first; UpdateHand then turns on at most one of them.
        handCards = new HandCard[cardPositionArray.Length];

        for (int i = 0; i < cardPositionArray.Length; ++i)
        {
            var unitCardGameObject = Instantiate(cardTemplatePrefab, cardPositionArray[i].transform);
            var actionCardGameObject = Instantiate(actionCardTemplatePrefab, cardPositionArray[i].transform);

            handCards[i] = new HandCard(unitCardGameObject, actionCardGameObject, unitCardGameObject.GetComponent<CardInterface>(),
                actionCardGameObject.GetComponent<CardInterface>());
            handCards[i].UnitCardGameObject.SetActive(false);
            handCards[i].ActionCardGameObject.SetActive(false);

            int controllerIndex = i;
            // Passes each card controller the slot it belongs to, using the same index that
            // UpdateHand uses for cardIds.
            handCards[controllerIndex].UnitCardScriptController.SetHandIndex(controllerIndex);
            handCards[controllerIndex].ActionCardScriptController.SetHandIndex(controllerIndex);

            handCards[controllerIndex].UnitCardScriptController.SetCardParent(cardPositionArray[i].transform);
            handCards[controllerIndex].ActionCardScriptController.SetCardParent(cardPositionArray[i].transform);
        }
    }

    //Sets the hand visually, based on the current cards in hand.
    public void UpdateHand()
    {
        int[] ids = cardIds.Value;
        int[] positions = cardPositions.Value;

        for (int index = 0; index < ids.Length; ++index)
        {
            // A card id of 0 marks an empty slot, so both cards of that slot are hidden.
            if (ids[index] == 0)
            {
                handCards[index].UnitCardGameObject.SetActive(false);
                handCards[index].ActionCardGameObject.SetActive(false);
                continue;
            }

            var cardData = CardModel.GetCardData(ids[index]);

            // The card type decides which card of the pair is shown, and that card gets its
            // display position and all the slot transforms.
            switch (cardData.Type)
            {
                case CardType.Unit:
                    handCards[index].UnitCardGameObject.SetActive(true);
                    handCards[index].ActionCardGameObject.SetActive(false);
                    handCards[index].UnitCardScriptController.SetCardData(positions[index], cardPositionArray, cardData);
                    break;

                case CardType.Action:
                    handCards[index].ActionCardGameObject.SetActive(true);
                    handCards[index].UnitCardGameObject.SetActive(false);
                    handCards[index].ActionCardScriptController.SetCardData(positions[index], cardPositionArray, cardData);
                    break;

                default:
                    Debug.LogError("Unit has not associated unit type");
                    break;
            }
        }

        //Sort the hand section with an O(N^2)
        for (int i = 0; i < handCards.Length; ++i)
        {
            // For each display position i, the slot j with positions[j] == i is moved to sibling
            // index i. For positions {2,0,1}: slot 1 goes first, then slot 2, then slot 0.
            for (int j = 0; j < positions.Length; ++j)
            {
                if(positions[j] == i)
                {
                    handCards[j].ActionCardScriptController.SetSiblingIndex(i);
                    handCards[j].UnitCardScriptController.SetSiblingIndex(i);
                }
            }
        }

    }

    public void InstantiatePlayerCards()
    {
        NetworkArray<PathNodeFusion> players = PathfindingController.Instance.GetPlayerNodeList();
        // Checks that there is a UI position for each player node, since card i is placed under
        // playerCardPositionArray[i].
        Debug.Assert(players.Length <= playerCardPositionArray.Length, "too many players for the allocated ui positions");

        playerCards = new PlayerCardInterface[players.Length];
        for (int i = 0; i < players.Length; i++)
        {
            var cellGridPosition = new GridPosition(players[i].GridPositionFusion);
     
            var cardGameObject = Instantiate(playerCardTemplatePrefab, playerCardPositionArray[i].transform);
            playerCards[i] = cardGameObject.GetComponent<PlayerCardInterface>();

            // An empty node still keeps its hidden card in playerCards, so the card indices stay
            // in line with the node list.
            if (players[i].Occupant == Occupant.None)
            {
                cardGameObject.SetActive(false);
                continue;
            }
            Debug.Log($"Searching for {players[i].OccupantObjectReference}");
            Occupant occupant = PathfindingController.Instance.GetOccupantOnGridPrimitive(cellGridPosition);

            // If the grid reports no occupant here, the card stays visible but is never
            // initialized, so its CardActive stays false.
            if (occupant == Occupant.None)
                continue;
            var playerController = PathfindingController.Instance.GetPlayerReferencesOnGridPositionPrimitive(cellGridPosition)
                .FusionGameplayPlayerController;

            playerCards[i].InitializePlayerCard(cellGridPosition, playerController);
        }

    }

    /// <summary>
    /// Skips cards that were never initialized and hides the card whose controller belongs to the
    /// leaving player. That card keeps its CardActive flag and its controller link.
    /// </summary>
    public void OnPlayerDisconnect_UpdateUI(PlayerRef leftPlayer)
    {
        NetworkArray<PathNodeFusion> players = PathfindingController.Instance.GetPlayerNodeList();

        for (int i = 0; i < playerCards.Length; i++)
        {
            if (!playerCards[i].CardActive)
                continue;

            if (playerCards[i].AttachedPlayerController.Object.InputAuthority == leftPlayer)
            {
                playerCards[i].gameObject.SetActive(false);
                continue;
            }
        }
    }

    /// <summary>
    /// The message appears after any earlier toasts have finished and stays up for the given number
    /// of seconds.
    /// </summary>
    public void InformationToast(string message, float duration)
    {
        toastQueue.Enqueue(new ToastData(message, duration));
    }

    /// <summary>
    /// Pairs the unit card and action card objects of one hand slot with their CardInterface
    /// components.
    /// </summary>
    private struct HandCard
    {
        public GameObject UnitCardGameObject { get; private set; }
        public GameObject ActionCardGameObject { get; private set; }
        public CardInterface UnitCardScriptController { get; private set; }
        public CardInterface ActionCardScriptController { get; private set; }

        public HandCard(GameObject unitCardGameObject, GameObject actionCardGameObject,
            CardInterface unitCardScriptController, CardInterface actionCardScriptController)
        {
            UnitCardGameObject = unitCardGameObject;
            ActionCardGameObject = actionCardGameObject;
            UnitCardScriptController = unitCardScriptController;
            ActionCardScriptController = actionCardScriptController;
        }
    }

    private struct ToastData
    {
        public string Message { get; private set; }
        public float Duration { get; private set; }

        public ToastData(string message, float duration)
        {
            Message = message;
            Duration = duration;
        }
    }

    #region Network Callbacks

    /// <summary>
    /// Of these runner callbacks, only OnPlayerLeft has a body; the others are empty
    /// implementations of INetworkRunnerCallbacks.
    /// </summary>
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
    }

    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        OnPlayerDisconnect_UpdateUI(player);
    }

    public void OnInput(NetworkRunner runner, NetworkInput input)
    {

    }

    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
    {
    }

    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
    {
    }

    public void OnConnectedToServer(NetworkRunner runner)
    {
    }

    public void OnDisconnectedFromServer(NetworkRunner runner)
    {
    }

    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
    {
    }

    public void OnConnectFailed(NetworkRunner runner, Fusion.Sockets.NetAddress remoteAddress,
        Fusion.Sockets.NetConnectFailedReason reason)
    {
    }

    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
    {
    }

    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
    {
    }

    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
    {
    }

    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken)
    {
    }

    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data)
    {

    }

    public void OnSceneLoadDone(NetworkRunner runner)
    {
    }

    public void OnSceneLoadStart(NetworkRunner runner)
    {
    }

    #endregion

}
