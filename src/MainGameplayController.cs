/*
 * Runs a turn-based grid card game over Photon Fusion, with the state authority owning all game
 * rules and other peers mainly reacting to networked state. Spawned, on the authority only, builds
 * the turn order, spawns a player controller per active player at reserved grid cells, spawns
 * walls and registers for runner callbacks. FixedUpdateNetwork waits until every player has sent
 * the ready RPC, then starts play through RPC_EndTurn. From then on it runs queued animations,
 * freezes the turn timer while any animation plays, and forces a turn end on expiry. Client RPCs
 * are checked against the current turn holder, blocks, stamina and target validation before
 * stamina is charged and the action runs. Changes to the networked turn and input properties raise
 * local events on each peer, and Update mirrors turn and timer values into shared variable assets.
 */
using Fusion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Primary logic for functional thematic 4 player card game. This instantiates objects across the network, and handles logic for where different gameobjects are spawned.
/// 
/// This script also handles:
///     - spawning players
///     - spawning cards
/// </summary>
public class MainGameplayController : NetworkBehaviour, ITurnSystem, INetworkRunnerCallbacks
{
    /// <summary>
    /// Returns the networked turn timer's remaining seconds, or -1 when RemainingTime has no value,
    /// as after the timer is reset to TickTimer.None on expiry.
    /// </summary>
    public float TurnTimeRemaining(NetworkRunner runner)
    {
        var timeOpt = TurnTimer.RemainingTime(runner);
        return timeOpt.HasValue ? timeOpt.Value : -1;
    }

    /// <summary>
    /// The first three events are raised inside RPC_EndTurn, so they fire only where that RPC runs,
    /// the state authority. The two primitive events are raised from networked-property change
    /// callbacks and so can fire on every peer.
    /// </summary>
    public event EventHandler<TurnChangeEventArgs> OnTurnStart;
    public event EventHandler<TurnChangeEventArgs> OnTurnEnd;
    public event EventHandler<TurnChangeEventArgs> OnTurnEndResolve;
    public event EventHandler<TurnChangeEventPrimitiveArgs> OnTurnEndPrimitiveEvent;
    public event EventHandler OnAnimationsResolvePrimitiveEvent;

    #region Serialized
    [SerializeField] private float turnDuration;
    /// <summary>
    /// Written by OnTurnChange with whether the runner's local player now holds the turn.
    /// </summary>
    [SerializeField] private BoolVariable localPlayerTurn;
    [SerializeField] private NetworkObject characterPrefab;
    [SerializeField] private NetworkObject playerControllerPrefab;
    [SerializeField] private NetworkObject wallPrefab;
    #endregion

    #region Server Side Managed 
    /// <summary>
    /// These server collections are only created in Spawned on the state authority; on other peers
    /// they stay null, so any method reading them must run on the authority.
    /// </summary>
    private Dictionary<NetworkObject, WelbevexCharacterController> welbevexCharacterControllerReferences;
    private Dictionary<PlayerRef, FusionGameplayPlayerController> playerControllerReferences;
    /// <summary>
    /// Keyed by faction number, which PlayerControllerInitialize_BeforeSpawn sets to the player's
    /// RawEncoded value; VictoryConditionCheck uses it to map a character's faction back to its
    /// players.
    /// </summary>
    private Dictionary<int, List<PlayerRef>> factionPlayerMap;
    private TurnSystem turnSystem;
    /// <summary>
    /// Filled from the staging player list at spawn and shrunk on disconnect; RPC_EndTurn removes
    /// from the turn order any turn holder no longer in this list.
    /// </summary>
    private List<PlayerRef> activePlayers;

    // Animation (synchronized concurrently across the network)
    private Queue<IEnumerator> animationSequentialQueue = new Queue<IEnumerator>();
    private bool IsSequentialAnimating = false;
    /// <summary>
    /// Non-null exactly while a sequential animation wrapper is running; RunAnimation clears it on
    /// completion and the 20-second safeguard clears it on timeout.
    /// </summary>
    private IEnumerator animationSequentialHandler = null;
    private Queue<IEnumerator> animationConcurrentQueue = new Queue<IEnumerator>();
    /// <summary>
    /// Incremented when a concurrent animation starts and decremented when it finishes; any nonzero
    /// value blocks input and delays the next sequential animation.
    /// </summary>
    private int concurrentAnimationCount = 0;
    private bool IsConcurrentAnimating = false;
    /// <summary>
    /// Time.time at which the current sequential animation began, compared against the 20-second
    /// safeguard.
    /// </summary>
    private float animTimeStart = 0;
    #endregion

    /// <summary>
    /// Setting this on the authority replicates it and triggers OnTurnChange on peers that see the
    /// change.
    /// </summary>
    [Networked(OnChanged = nameof(OnTurnChange))] [UnityEngine.Scripting.Preserve()] public PlayerRef CurrentPlayerTurn { get; set; } = PlayerRef.None;
    /// <summary>
    /// Copied from the turn system at the end of each full RPC_EndTurn so peers can read the cycle
    /// number.
    /// </summary>
    [Networked] [UnityEngine.Scripting.Preserve()] public int CurrentTurnCycle { get; set; } = -1;
    /// <summary>
    /// Restarted at every turn start and pushed forward every tick while animations play, so
    /// animation time does not eat into the player's turn.
    /// </summary>
    [Networked] public TickTimer TurnTimer { get; set; }

    /// <summary>
    /// True only on ticks with no running animation; a false-to-true transition fires
    /// OnAnimationsResolvePrimitiveEvent through OnInputAvailable.
    /// </summary>
    [Networked(OnChanged = nameof(OnInputAvailable))] public NetworkBool IsInputValid { get; set; }
    private bool gameStarted = false;
    /// <summary>
    /// One entry per spawned player, false until that player's ready RPC arrives; the game starts
    /// once all are true.
    /// </summary>
    private Dictionary<PlayerRef, bool> gameStartReadyCheck;

    /// <summary>
    /// Scene-shared variables refreshed from networked state every frame in Update.
    /// </summary>
    [SerializeField] private PlayerRefVariable currentPlayerTurnRef;
    [SerializeField] private FloatVariable turnTimerValue;

    /// <summary>
    /// Set when the current player places their turn-zero unit; it blocks a second placement and
    /// stops RPC_EndTurn from placing a random one. Reset when a turn-zero turn passes.
    /// </summary>
    private bool pregameUnitSelected = false;
    private int[] pregameUnitIds;

    public static MainGameplayController Instance { get; private set; }

    /// <summary>
    /// Keeps a single instance: the first to wake becomes Instance and any later one destroys its
    /// own GameObject.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Debug.Log("More that one MainGameplayController");
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    #region OnSpawn / OnDespawn

    /// <summary>
    /// Invoked on spawn of the network object by the master port. This is considered the Server.
    /// 
    /// </summary>
    public override void Spawned()
    {
        base.Spawned();

        // Only the authority builds game state; other peers return here and keep their server
        // collections null.
        if (!HasStateAuthority)
        {
            return;
        }

        // The turn system and the player info dictionary below both come from the staging server's
        // player list map.
        turnSystem = new TurnSystem(FusionStagingServerController.Instance.GetPlayerListMap());
        pregameUnitIds = StaticGameProperties.PREGAME_UNIT_IDS;

        // Fusion Start Sync 
        CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
        TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);
        welbevexCharacterControllerReferences = new Dictionary<NetworkObject, WelbevexCharacterController>();
        factionPlayerMap = new Dictionary<int, List<PlayerRef>>();
        gameStartReadyCheck = new Dictionary<PlayerRef, bool>();
        playerControllerReferences = new Dictionary<PlayerRef, FusionGameplayPlayerController>();

        Dictionary<PlayerRef, PlayerInfo> allPlayerInfo = FusionStagingServerController.Instance.GetPlayerListMap();
        // Player i is placed on reservedPositions[i], so the reserved position array needs at
        // least as many entries as active players.
        PlayerRef[] players = turnSystem.GetActivePlayers();

        GridPosition[] reservedPositions = GridGameplayController.Instance.GetReservedPlayerPositions;

        for (int i = 0; i < players.Length; i++)
        {
            SpawnPlayer(players[i], allPlayerInfo, reservedPositions[i]);

            gameStartReadyCheck[players[i]] = false;
        }

        // Built from every key of the staging player map rather than from the turn system's active
        // list.
        activePlayers = new List<PlayerRef>();
        foreach(var p in allPlayerInfo)
        {
            activePlayers.Add(p.Key);
        }


        GridPosition[] wallPositions = GridGameplayController.Instance.ReservedWallPositions;

        for (int i = 0; i < wallPositions.Length; i++)
        {
            SpawnWall(wallPositions[i]);
        }

        // Registering here means OnPlayerLeft and the other runner callbacks reach this object
        // only on the state authority.
        Runner.AddCallbacks(this);
        gameStarted = false;
    }
    #endregion

    /// <summary>
    /// Per-tick server loop: gates the game start on readiness, then drives animation scheduling,
    /// input availability and the turn timer.
    /// </summary>
    public override void FixedUpdateNetwork()
    {
        if (!HasStateAuthority)
        {
            return;
        }

        if (!gameStarted)
        {
            // ANDs every ready flag; if the ready dictionary were empty the loop would leave start
            // true and play would begin at once.
            bool start = true;
            foreach(bool ready in gameStartReadyCheck.Values)
            {
                start &= ready;
            }

            if (start)
            {
                // Enters the first real turn through the same end-turn path a player uses, with
                // the current turn holder as sender so its turn check passes.
                RPC_EndTurn(CurrentPlayerTurn);
                gameStarted = true;
            }

        } else
        {
            // Safeguard
            // If turns animations are taking a Long while, cancel out the handler
            if (animationSequentialHandler != null && Time.time - animTimeStart > 20f)
            {
                StopCoroutine(animationSequentialHandler);
                animationSequentialHandler = null;
            }

            // Both flags are recomputed each tick from the counter and handler rather than kept
            // across ticks.
            IsConcurrentAnimating = concurrentAnimationCount > 0;
            IsSequentialAnimating = animationSequentialHandler != null;

            // At most one sequential animation is dequeued per tick, and only when nothing else is
            // animating.
            if (!IsSequentialAnimating && !IsConcurrentAnimating)
            {
                // Animation management
                if (animationSequentialQueue.Count > 0)
                {
                    IEnumerator animation = animationSequentialQueue.Dequeue();
                    animationSequentialHandler = RunAnimation(animation);
                    animTimeStart = Time.time;
                    StartCoroutine(animationSequentialHandler);
                    IsSequentialAnimating = true;
                }
            }

            // Uses the flags after a sequential animation may have just started, so input goes
            // false on the same tick it begins.
            IsInputValid = !IsSequentialAnimating && !IsConcurrentAnimating;

            // Freezes the timer by recreating it with the remaining time plus one tick. Example:
            // 12.3 s left and a DeltaTime of 0.016 gives a 12.316 s timer, which reads 12.3 s
            // again after this tick.
            if (IsSequentialAnimating || IsConcurrentAnimating)
            {
                var remainingTimeOp = TurnTimer.RemainingTime(Runner);

                if (remainingTimeOp.HasValue)
                {
                    TurnTimer = TickTimer.CreateFromSeconds(Runner, remainingTimeOp.Value + Runner.DeltaTime);
                }
            }

            // Resetting to TickTimer.None before forcing the end keeps the expiry from firing
            // again on later ticks; the current turn holder must have an entry in
            // playerControllerReferences.
            if (TurnTimer.Expired(Runner))
            {
                TurnTimer = TickTimer.None;
                playerControllerReferences[CurrentPlayerTurn].RPC_ForceEndTurn();
            }
        }
    }

    /// <summary>
    /// Only queues the coroutine; FixedUpdateNetwork starts it, and that loop runs only on the
    /// state authority.
    /// </summary>
    public void EnqueueSequentialAnimation(IEnumerator animationCoroutine)
    {
        animationSequentialQueue.Enqueue(animationCoroutine);
    }

    /// <summary>
    /// Starts immediately, in parallel with any other animation; the counter holds sequential
    /// animations and input back until it returns to zero.
    /// </summary>
    public void EnqueueConcurrentAnimation(IEnumerator animationCoroutine)
    {
        concurrentAnimationCount++;
        StartCoroutine(RunConcurrentAnimation(animationCoroutine));
    }

    /// <summary>
    /// Waits for the inner coroutine to finish, then clears the handler so FixedUpdateNetwork can
    /// start the next queued animation.
    /// </summary>
    IEnumerator RunAnimation(IEnumerator animationCoroutine)
    {
        yield return StartCoroutine(animationCoroutine);
        animationSequentialHandler = null;
    }

    /// <summary>
    /// Waits for the inner coroutine, then lowers the concurrent count it raised at enqueue time.
    /// </summary>
    IEnumerator RunConcurrentAnimation(IEnumerator animationCoroutine)
    {
        yield return StartCoroutine(animationCoroutine);
        concurrentAnimationCount--;
    }

    /// <summary>
    /// Commits the remote procedure call of spawning a new unit on the server. Makes validity checks again (should already be checked on user's side)
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_SpawnUnit(GridPositionFusion gpf, PlayerRef sender, int characterId)
    {
        // Only the current turn holder may summon a unit; other senders are logged and ignored.
        if (sender != CurrentPlayerTurn)
        {
            Log.Debug("Player attempting to create unit on grid when its not their turn. Not a valid input.");
            return;
        }

        var playerController = playerControllerReferences[sender];
        var cardData = CardModel.GetCardData(characterId);
        // A card instance is made only when the card data exists and is of Unit type; otherwise,
        // or if the created object is not an ICardAction, unitCard stays null and the request is
        // rejected below.
        var cardAction = cardData?.Type == CardType.Unit ? cardData.CardAction : null;
        var unitCard = cardAction == null ? null : System.Activator.CreateInstance(cardAction) as ICardAction;
        unitCard?.Setup(playerController);
        // The target cell is validated as a one-element position array, the same shape
        // ValidateAction receives for multi-target actions.
        if (unitCard == null || playerController.CurrentStamina < unitCard.StaminaCost || !unitCard.ValidateAction(new GridPosition[] { new GridPosition(gpf) }))
        {
            Log.Debug("Player attempting to create a unit without its card, the stamina or a valid cell. Not a valid input.");
            return;
        }

        // Stamina is charged before SpawnCharacter, which itself still checks authority and cell
        // occupancy.
        playerController.SetCurrentStamina(playerController.CurrentStamina - unitCard.StaminaCost);
        SpawnCharacter(new GridPosition(gpf), sender, characterId);
    }

    /// <summary>
    /// Selects an action from the designated character, and executes that action if and only if: 
    ///     0. it is the sender's turn and the character is of the sender's faction
    ///     1. the action is not blocked for the character or the player
    ///     2. The character and the player have sufficient stamina to execute the action
    ///     3. The target squares are valid for the action
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_WelbevexAction(NetworkObject source, GridPositionFusion[] gpfs, PlayerRef sender, WelbevexActionNetworkStruct welbevexAction)
    {
        // Both lookups happen before any validation, so a sender or source missing from the server
        // maps throws a KeyNotFoundException instead of being logged.
        var playerController = playerControllerReferences[sender];
        var sourceCharacter = welbevexCharacterControllerReferences[source];

        if (sender != CurrentPlayerTurn || sourceCharacter.Faction != playerController.Faction)
        {
            Debug.LogError("Player attempting to act when its not their turn or with a character that isn't theirs. Not a valid input.");
            return;
        }

        bool actionBlocked = false;
        // Each action kind can be blocked either on the character or on the whole player; an
        // unrecognised key throws rather than being ignored.
        switch (welbevexAction.action)
        {
            case ActionKeys.MOVEMENT:
                actionBlocked = sourceCharacter.MovementBlockedCharacter || playerController.MovementBlockedPlayer;
                break;
            case ActionKeys.ATTACK:
                actionBlocked = sourceCharacter.AttackBlockedCharacter || playerController.AttackBlockedPlayer;
                break;
            case ActionKeys.SPECIAL:
                actionBlocked = sourceCharacter.SpecialBlockedCharacter || playerController.SpecialBlockedPlayer;
                break;
            default:
                throw new System.Exception("Action key not recognized");
        }

        if (actionBlocked)
        {
            Debug.Log("Action block validation failed");
            return;
        }


        var action = welbevexCharacterControllerReferences[source].GetAction(welbevexAction.action);
        var gps = gpfs.Select(gpf => new GridPosition(gpf)).ToArray();

        // Character and player must each hold at least the cost, and both pay it. Example: cost 2,
        // player stamina 5, character stamina 3 passes and leaves player 3, character 1.
        var canActOnSquares = sourceCharacter.CurrentStamina >= action.StaminaCost && playerController.CurrentStamina >= action.StaminaCost;

        var canAction = canActOnSquares && action.ValidateAction(gps);

        if (canAction)
        {
            playerController.SetCurrentStamina(playerController.CurrentStamina - action.StaminaCost);
            sourceCharacter.SetCurrentStamina(sourceCharacter.CurrentStamina - action.StaminaCost);

            action.Invoke(gps);
        }
        else
        {
            Debug.LogError("Stamina/Action validation failed");
        }

        // The acknowledgement goes out after both success and stamina or validation failure, but
        // not after the turn, faction or block rejections above, which return early.
        playerController.RPC_Acknowledge();
        return;
    }

    /// <summary>
    /// Plays the card held at cardPosition in the sender's hand after checking the player's
    /// play-card block, stamina and target validity; PlayCard on the controller carries out the
    /// card.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_PlayCard(PlayerRef sender, GridPositionFusion[] targetGridPositions, int cardPosition)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError("Player attempting to call special action from a character when its not their turn. Not a valid input.");
            return;
        }

        var gps = targetGridPositions.Select(gpf => new GridPosition(gpf)).ToArray();

        var playerController = playerControllerReferences[sender];
        var targettedCard = playerController.GetLocalPlayerCard(cardPosition);

        // The checks short-circuit left to right, so targeting is only validated when the player
        // is not blocked and can afford the card.
        var canAction = !playerController.PlayerActionBlockedPlayer && playerController.CurrentStamina >= targettedCard.StaminaCost && targettedCard.ValidateAction(gps);

        if (canAction)
        {
            playerController.SetCurrentStamina(playerController.CurrentStamina - targettedCard.StaminaCost);
            playerController.PlayCard(sender, gps, cardPosition);
        } else
        {
            Debug.Log("Block/Stamina/Action validation failed");
        }

        playerController.RPC_Acknowledge();
        return;
    }

    /// <summary>
    /// Turn-zero placement of a free starting unit: allowed only in cycle 0, once per turn, by the
    /// current holder, and only for a card id in the pregame list.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_PlayInitialUnit(PlayerRef sender, GridPositionFusion[] targetGridPositions, int cardId)
    {
        if (turnSystem.GetCurrentTurnCycleCount() > 0)
        {
            Debug.LogError("Not turn 0, should not be able to call this RPC");
            return;
        }

        if (sender != CurrentPlayerTurn || pregameUnitSelected)
        {
            Debug.LogError("Player attempting to place an initial unit out of turn or a second time. Not a valid input.");
            return;
        }

        if (!pregameUnitIds.Contains(cardId))
        {
            Debug.LogError("Player requested a card which isn't among the 3 allowed cards");
            return;
        }

        var playerController = playerControllerReferences[sender];
        var gps = targetGridPositions.Select(gpf => new GridPosition(gpf)).ToArray();
        var gpsStr = string.Join(" | ", gps.Select(gp => gp.ToString()));
        // The card's action type is instantiated through reflection and bound to the sender's
        // controller before validation.
        var targettedCard = System.Activator.CreateInstance(CardModel.GetCardData(cardId).CardAction) as ICardAction;
        targettedCard.Setup(playerController);
        // The initial unit is free, as the random bench-warmer unit is.
        var stamCost = 0;

        if (!targettedCard.ValidateAction(gps))
        {
            Debug.LogError($"Server failed to validate user request to Play Card on {gpsStr}. Perhaps it isn't a valid square? Likely Desync");
            return;
        }

        if (playerController.PlayerActionBlockedPlayer)
        {
            Debug.LogError($"Player Controller is Play Card Action blocked, player should not have been able to issue this PlayCard order this turn");
            return;
        }

        // With the cost fixed at 0 this check passes for any non-negative stamina.
        if (playerController.CurrentStamina < stamCost)
        {
            Debug.LogError($"Player Controller has insufficient stamina (cost={stamCost}) to carry out this request to move to {gpsStr}.");
            return;
        }

        playerController.SetCurrentStamina(playerController.CurrentStamina - stamCost);
        targettedCard.Invoke(sender, gps);

        // Marks the placement as done so RPC_EndTurn skips the random fallback and a repeat
        // request is rejected.
        pregameUnitSelected = true;

        return;
    }

    /// <summary>
    /// Marks the sender as ready. The game starts once every player is ready.
    /// </summary>
    /// <param name="sender"> The PlayerRef client associated with this call </param>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_PlayerControllerReadyCheck(PlayerRef sender)
    {
        // Setting an unknown sender through the indexer adds a new entry, which then also takes
        // part in the all-ready check.
        gameStartReadyCheck[sender] = true;
    }

    /// <summary>
    /// Exposed method for local / client-side non-network class. 
    /// Applies RPC_EndTurn() internally
    /// </summary>
    public void EndTurn()
    {
        RPC_EndTurn(Runner.LocalPlayer);
    }

    /// <summary>
    ///  Ends a player's turn and passes it onto the next turn.
    ///  ONLY THING THIS SHOULD BE CALLED FROM is the PlayerController.EndTurn() external method.
    ///     This method assumes that we can invoke RPC_EndTurn without further validation
    ///  
    /// Assumes all checks are valid, ran server-side (commits to all clients). 
    /// IF INVALID INPUT: 
    ///     1. It provides a log message and no-ops
    /// </summary>
    /// <param name="pref"> The PlayerRef client associated with this call </param>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority, InvokeResim = true)]
    public void RPC_EndTurn(PlayerRef pref)
    {
        // Rejects anyone but the current holder, including a late request after the timer or a
        // disconnect has already ended the turn.
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to end their turn when it isn't their turn. Input should not be possible, maybe their turn timed out and the server ended it for them?. Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
            return;
        }

        // Stays true only for an ordinary turn pass; the turn-zero and cycle-skipping paths set it
        // false, which also skips the elimination check below.
        bool passTurnPrimitively = true;

        // Pre-animation for Bench Warmers for this player if turn zero is active and this person hasn't played a unit yet
        if (StaticGameProperties.TURN_ZERO_ACTIVE && turnSystem.GetCurrentTurnCycleCount() == 0)
        {
            if (!pregameUnitSelected)
            {
                var r = new System.Random();
                var allPossibleUnitIndex = r.Next(0, pregameUnitIds.Length);
                var card = System.Activator.CreateInstance(CardModel.GetCardData(pregameUnitIds[allPossibleUnitIndex]).CardAction) as ICardAction;
                card.Setup(playerControllerReferences[CurrentPlayerTurn]);

                var allValidPositions = card.GetValidPositionsPrimitive(new GridPositionFusion[0]); //all grid positions
                var allPossiblePositions = allValidPositions.ToArray();
                var allPossiblePositionIndex = r.Next(0, allPossiblePositions.Length);
                var positionToPlace = allPossiblePositions[allPossiblePositionIndex];

                card.Invoke(CurrentPlayerTurn, new GridPosition[] { positionToPlace });
            }

            passTurnPrimitively = false;
        }

        // The event arguments are built from the current and projected next holders before the
        // turn system moves, and both must have player controllers.
        var oldPref = turnSystem.GetCurrentPlayerTurn();
        var newProjPref = turnSystem.GetNextPlayerTurn();
        var turnEventArgs = new TurnChangeEventArgs(oldPref, 
                                                    newProjPref,
                                                    playerControllerReferences[oldPref].Faction,
                                                    playerControllerReferences[newProjPref].Faction,
                                                    playerControllerReferences[oldPref].CurrentStamina);
        // OnTurnEnd fires before the turn system advances; OnTurnEndResolve fires after it.
        OnTurnEnd?.Invoke(this, turnEventArgs);

        // During the turn-zero setup round, a turn passes straight to the next player with a fresh
        // timer and cleared placement flag, and returns before stamina refill, card draw and the
        // elimination check.
        if (StaticGameProperties.TURN_ZERO_ACTIVE)
        {

            if (turnSystem.IsNextTurnCycleZero())
            {
                turnSystem.PassTurn();
                CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
                OnTurnEndResolve?.Invoke(this, turnEventArgs);

                pregameUnitSelected = false;
                OnTurnStart?.Invoke(this, turnEventArgs);
                TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);

                return;
            }
        }
        else// TURN ZERO IS NOT ACTIVE BRANCH
        {
            // With turn zero disabled, every cycle-zero turn is skipped so play begins in the
            // first real cycle.
            if (turnSystem.IsNextTurnCycleZero())
            {
                while (turnSystem.IsNextTurnCycleZero())
                {
                    turnSystem.PassTurn();
                }
                passTurnPrimitively = false;
            }
        }

        // The victory check only runs if turn zero is off or this player is not pre-animated
        // VICTORY CONDITION CHECK
        if (passTurnPrimitively && VictoryConditionCheck(CurrentPlayerTurn))
        {
            Debug.Log($"The player {CurrentPlayerTurn} has no units in play and has ended their turn, forfeiting the game");
            turnSystem.PassAndRemove();
            Runner.Disconnect(CurrentPlayerTurn);
            var remainingPlayers = turnSystem.GetActivePlayers();

            if (remainingPlayers.Length == 1)
            {
                Debug.Log($"GAME OVER, ONLY 1 PLAYER LEFT IN GAME");
                Debug.Log($"WINNER IS: {remainingPlayers[0]}");
            }
        }
        else
        {
            turnSystem.PassTurn();
        }

        OnTurnEndResolve?.Invoke(this, turnEventArgs);

        // Load next turn controller
        var newPlayerCandidate = turnSystem.GetCurrentPlayerTurn();
        while (!activePlayers.Contains(newPlayerCandidate))
        {
            turnSystem.PassAndRemove();

            if (turnSystem.GetCurrentPlayerCount() == 0)
            {
                Debug.LogError("player count 0, ending turn end logic");
                return;
            }

            var projectedPlayerCandidate = turnSystem.GetCurrentPlayerTurn();
            if (newPlayerCandidate == projectedPlayerCandidate)
            {
                Debug.Log("weird case, look into it");
                break;
            }

            newPlayerCandidate = projectedPlayerCandidate;
        }

        var nextPlayer = playerControllerReferences[newPlayerCandidate];
        // Max stamina grows only from cycle 2 onward and is clamped to the cap. Example: cap 10,
        // increment 3, current max 9 gives min(10, 12) = 10.
        if (nextPlayer.MaxStamina < StaticGameProperties.MAX_PLAYER_STAMINA)
        {
            // only add max stamina to the player after the first turn cycle
            if (turnSystem.GetCurrentTurnCycleCount() > 1)
            {
                var newStamina = Mathf.Min(StaticGameProperties.MAX_PLAYER_STAMINA, nextPlayer.MaxStamina + StaticGameProperties.INCREMENT_PLAYER_STAMINA);
                nextPlayer.SetMaxStamina(newStamina);
            }
        }

        // allow player end turn to get extra stamina from a buff
        nextPlayer.SetCurrentStamina(nextPlayer.MaxStamina + nextPlayer.ReplenishStaminaModifier);

        // Iterates a copy of the values and refills only characters in the incoming player's
        // faction, then pushes their interface update.
        foreach (var character in welbevexCharacterControllerReferences.Values.ToArray())
        {
            if (character.Faction == nextPlayer.Faction)
            {
                // allow character end turn to get extra stamina from a buff 
                character.CurrentStamina = character.MaxStamina + character.ReplenishStaminaModifier;

                // update UI
                character.RPC_UpdateCharacterInterface();
            }
        }

        // CurrentPlayerTurn is assigned after OnTurnStart, so its networked change and
        // OnTurnChange on peers follow the server-side start handlers.
        OnTurnStart?.Invoke(this, turnEventArgs);
        TurnTimer = TickTimer.CreateFromSeconds(Runner, StaticGameProperties.TURN_DURATION);
        CurrentPlayerTurn = turnSystem.GetCurrentPlayerTurn();
        CurrentTurnCycle = turnSystem.GetCurrentTurnCycleCount();
        Debug.LogError($"Current Turn: {CurrentPlayerTurn}, Current Turn Cycle: {CurrentTurnCycle}");
        // The RpcTarget parameter delivers this toast only to the new turn holder.
        RPC_InformationToastRelayTargeted(CurrentPlayerTurn, $"ITS YOUR TURN!", 4.0f);

        // The first turn of cycle 1 gives the fixed opening cards; every later turn draws one
        // card.
        if (turnSystem.GetCurrentTurnCycleCount() == 1)
        {
            InitialCardDraw(CurrentPlayerTurn);
        }
        else
        {
            DrawCard(CurrentPlayerTurn);
        }
    }

    /// <summary>
    /// Extra draw requested by a client; only the current holder is served.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_DrawCard(PlayerRef sender)
    {
        if (sender != CurrentPlayerTurn)
        {
            Debug.LogError("Player attempting to call Draw Card action when its not their turn. Not a valid input.");
            return;
        }


        DrawCard(sender);
        return;
    }

    #region Buffs
    /// <summary>
    /// Applies a buff to whatever character stands on the given cell; an empty cell is logged and
    /// ignored.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_ApplyBuffToUnit(PlayerRef pref, NetworkObject source, GridPositionFusion gpf, int buffId)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff when it isn't their turn. Input should not be possible. " +
                $"Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
            return;
        }

        var occupant = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(gpf)).WelbevexCharacterController;
        
        if (occupant == null)
        {
            Debug.LogError($"no unit found on grid position {gpf.X}, {gpf.Y}. Error");
            return;
        }

        occupant.ApplyBuff(buffId);
    }

    /// <summary>
    /// Clears every buff from the character on the given cell, with the same turn and empty-cell
    /// checks as applying one.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_RemoveAllBuffsFromUnit(PlayerRef pref, NetworkObject source, GridPositionFusion gpf)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a unit when it isn't their turn. Input should not be possible. " +
                $"Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
            return;
        }

        var occupant = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(new GridPosition(gpf)).WelbevexCharacterController;

        if (occupant == null)
        {
            Debug.LogError($"no unit found on grid position {gpf.X}, {gpf.Y}. Error");
            return;
        }

        occupant.RemoveAllBuffs();
    }


    /// <summary>
    /// The target player must have a controller entry, otherwise the lookup throws.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_ApplyBuffToPlayer(PlayerRef pref, NetworkObject source, PlayerRef targetPlayer, int buffId)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a player when it isn't their turn. Input should not be possible. " +
                $"Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
            return;
        }

        var controller = playerControllerReferences[targetPlayer];

        controller.ApplyBuff(buffId);
    }

    [Rpc(RpcSources.All, RpcTargets.StateAuthority)]
    public void RPC_RemoveAllBuffsFromPlayer(PlayerRef pref, NetworkObject source, PlayerRef targetPlayer)
    {
        if (pref != CurrentPlayerTurn)
        {
            Debug.LogError($"Player attemping to apply a buff to a unit when it isn't their turn. Input should not be possible. " +
                $"Current turn: {CurrentPlayerTurn}, Attemptor: {pref}");
            return;
        }

        var controller = playerControllerReferences[targetPlayer];
        controller.RemoveAllBuffs();
    }

    #endregion

    /// <summary>
    /// Shows a toast on every peer.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All, InvokeResim = true)]
    public void RPC_InformationToastRelay(string message, float duration)
    {
        GameplayCanvasController.Instance.InformationToast(message, duration);
    }

    /// <summary>
    /// Shows a toast only on the player passed as the RpcTarget.
    /// </summary>
    [Rpc(RpcSources.All, RpcTargets.All, InvokeResim = true)]
    public void RPC_InformationToastRelayTargeted([RpcTarget] PlayerRef player, string message, float duration)
    {
        GameplayCanvasController.Instance.InformationToast(message, duration);
    }

    #region Spawning 

    /// <summary>
    /// Spawns a player controller with input authority for pref at the cell's world position: x and
    /// z are grid coordinates times cellSize, y is 1. Example: with cellSize 2, cell (3,4) maps to
    /// (6, 1, 8).
    /// </summary>
    public void SpawnPlayer(PlayerRef pref, 
                            Dictionary<PlayerRef, PlayerInfo> allPlayerInfo,
                            GridPosition position)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a Player Gameplay Controller");
            return;
        }

        Runner.Spawn(playerControllerPrefab,
                     new Vector3(position.x * GridMakerConstants.cellSize, 1f, position.y * GridMakerConstants.cellSize),
                     Quaternion.identity,
                     pref,
                     (runner, NO) => { PlayerControllerInitialize_BeforeSpawn(runner, NO, pref, allPlayerInfo, position); });
    }

    /// <summary>
    /// Runs as Fusion's before-spawn callback, so all networked fields are set before the object
    /// replicates to peers.
    /// </summary>
    private void PlayerControllerInitialize_BeforeSpawn(NetworkRunner runner, 
                                                        NetworkObject obj, 
                                                        PlayerRef currentPlayer,
                                                        Dictionary<PlayerRef, PlayerInfo> allPlayerInfo,
                                                        GridPosition position)
    {
        // Initializing the player controller
        var playerController = obj.GetComponent<FusionGameplayPlayerController>();

        playerController.PlayerRef = currentPlayer;
        playerController.CurrentPosition = new GridPositionFusion(position);
        // The player's encoded ref doubles as faction number, and factionPlayerMap collects every
        // player sharing it.
        var faction = currentPlayer.RawEncoded;
        playerController.Faction = faction;
        if (factionPlayerMap.ContainsKey(faction))
        {
            factionPlayerMap[faction].Add(currentPlayer);
        } else
        {
            factionPlayerMap[faction] = new List<PlayerRef>() { currentPlayer };
        }
        // Players start at the initial max stamina with zero current stamina; RPC_EndTurn fills
        // current stamina when their turn begins.
        playerController.SetMaxStamina(StaticGameProperties.INITIAL_PLAYER_STAMINA);
        playerController.SetCurrentStamina(0);
        playerController.PlayerName = FusionStagingServerController.Instance.GetPlayerListMap()[currentPlayer].PlayerName;
        Debug.Log("(server) initializing player controller with name (" + FusionStagingServerController.Instance.GetPlayerListMap()[currentPlayer].PlayerName + ")");
        playerController.InitializeDeck(Deck.GenerateRandomDeck(15));

        // Encoded refs 1 to 4 get fixed colours; any other value gets black.
        playerController.PlayerAssociatedColor = currentPlayer.RawEncoded switch
        {
            1 => new Color(0f, 200f / 255f, 0),
            2 => new Color(200f / 255f, 0, 200f / 255f),
            3 => new Color(200f / 255f, 0f, 0),
            4 => new Color(200f / 255f, 200f / 255f, 0),
            _ => Color.black
        };

        playerControllerReferences[currentPlayer] = playerController;
        PathfindingController.Instance.PlayerSpawnOnGrid(position, obj.Id);
    }

    /// <summary>
    /// Returns null without spawning when called off the authority or when the pathfinding grid
    /// already has an occupant on the cell.
    /// </summary>
    public NetworkObject SpawnCharacter(GridPosition gp, PlayerRef pref, int characterId)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
            return null;
        }

        if(PathfindingController.Instance.IsOccupiedPrimitive(gp))
        {
            Log.Debug("You can't spawn a unit on an occupied gridPosition");
            return null;
        }


        return Runner.Spawn(characterPrefab,
                            new Vector3(gp.x * GridMakerConstants.cellSize, 1f, gp.y * GridMakerConstants.cellSize),  // not sure why 1
                            Quaternion.identity,
                            pref,
                            (Runner, NO) => { CharacterControllerInitialize_BeforeSpawn(Runner, 
                                                                                        NO, 
                                                                                        gp, 
                                                                                        pref,
                                                                                        characterId); });
    }

    /// <summary>
    /// Copies the card's stats into the character: base and current values start equal, and stamina
    /// starts full.
    /// </summary>
    private void CharacterControllerInitialize_BeforeSpawn(NetworkRunner runner, 
                                                            NetworkObject NO, 
                                                            GridPosition gp, 
                                                            PlayerRef pref,
                                                            int charId)
    {
        var welbevexController = NO.GetComponent<WelbevexCharacterController>();

        var cardData = CardModel.GetCardData(charId);

        welbevexController.SetGridPosition(new GridPositionFusion(gp));
        welbevexController.Faction = pref.RawEncoded;

        // Character Stamina
        welbevexController.SetMaxStamina(StaticGameProperties.CHARACTER_STAMINA);
        welbevexController.SetCurrentStamina(StaticGameProperties.CHARACTER_STAMINA);

        // Character GameDetails
        welbevexController.CharacterId = charId;
        welbevexController.Name = cardData.Name;
        welbevexController.ClassName = cardData.ClassName;

        // Character MovementDetails
        welbevexController.MovementType = cardData.MovementStats.MovementId;
        welbevexController.MovementRange = cardData.MovementStats.MovementRange;
        welbevexController.BaseMovementRange = cardData.MovementStats.MovementRange;
        welbevexController.MovementBlockedCharacter = false;

        // Character AttackDetails
        welbevexController.AttackType = cardData.AttackStats.AttackId;
        welbevexController.AttackDamage = cardData.AttackStats.AttackPower;
        welbevexController.AttackRange = cardData.AttackStats.AttackRange;
        welbevexController.BaseAttackDamage = cardData.AttackStats.AttackPower;
        welbevexController.BaseAttackRange = cardData.AttackStats.AttackRange;
        welbevexController.AttackBlockedCharacter = false;

        // Character SpecialDetails
        welbevexController.SpecialType = cardData.SpecialStats.SpecialId;
        welbevexController.SpecialBlockedCharacter = false;

        // Character HealthDetails
        welbevexController.HealthType = cardData.HealthStats.HealthId;
        welbevexController.BaseMaxHealth = cardData.HealthStats.MaxHealth;
        welbevexController.CurrentHealth = cardData.HealthStats.MaxHealth;
        welbevexController.CurrentMaxHealth = cardData.HealthStats.MaxHealth;

        // Character AuraDetails
        welbevexController.CurrentAuraId = cardData.AuraStats.AuraId;

        // Character EntryDetails
        welbevexController.EntryId = cardData.EntryStats.EntryId;

        // Character EncoreDetails
        welbevexController.EncoreId = cardData.EncoreStats.EncoreId;

        // Registered before the buffs are applied so server lookups already find it.
        welbevexCharacterControllerReferences[NO] = welbevexController;

        // Give the character all of it's classes buffs
        var buff = welbevexController.ApplyBuff(100000);
        buff.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);

        var buff2 = welbevexController.ApplyBuff(100001);
        buff2.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);
        
        var buff3 = welbevexController.ApplyBuff(100002);
        buff3.AddListener_OnGame(pref, BuffListenerType.TurnEndResolve);

        // Same encoded-ref colour mapping as player controllers, falling back to black.
        welbevexController.characterColor = pref.RawEncoded switch
        {
            1 => new Color(0f, 200f / 255f, 0),
            2 => new Color(200f / 255f, 0, 200f / 255f),
            3 => new Color(200f / 255f, 0f, 0),
            4 => new Color(200f / 255f, 200f / 255f, 0),
            _ => new Color(0f, 0f, 0)
        };

        // Claims the cell in the pathfinding grid so later occupancy checks see the new character.
        PathfindingController.Instance.CharacterInitialSpawnOnGrid(gp, NO.Id);
    }

    /// <summary>
    /// Loads the first GameObject from a bundle under streaming assets, unloads the bundle while
    /// keeping loaded assets, tells proxies to do the same, then instantiates locally. Each peer
    /// gets its own unsynchronised copy.
    /// </summary>
    public GameObject SpawnUnsycProxyPrefab(Vector3 vector, Quaternion quaternion, string assetBundlePath)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a unit (not inherently wrong, but wrong in this context)");
            return null;
        }

        var localBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, assetBundlePath));
        var targetObject = localBundle.LoadAllAssets<GameObject>()[0];
        localBundle.Unload(false);

        RPC_SpawnUnsyncProxyPrefab(vector, quaternion, assetBundlePath);

        Debug.Log("Spawning an unsynced prefab on server");
        

        Debug.Assert(targetObject != null, "Target Prefab to spawn is Null, likely error with assetbundle creation");

        return Instantiate(targetObject, vector, quaternion);
    }

    /// <summary>
    /// Proxy-side twin of SpawnUnsycProxyPrefab; the path travels as a 128-character network
    /// string.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.Proxies)]
    private void RPC_SpawnUnsyncProxyPrefab(Vector3 vector, Quaternion quaternion, NetworkString<_128> path)
    {
        Debug.Log("Spawning an unsynced prefab on proxy");

        var localBundle = AssetBundle.LoadFromFile(System.IO.Path.Combine(Application.streamingAssetsPath, path.ToString()));
        var targetObject = localBundle.LoadAllAssets<GameObject>()[0];
        localBundle.Unload(false);

        Instantiate(targetObject, vector, quaternion);
    }

    /// <summary>
    /// Spawns the projectile far below the play area at (-100, -100, -100); the caller positions
    /// it.
    /// </summary>
    public NetworkObject SpawnProjectile(int projectileId)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a Projectile");
            return null;
        }

        GameObject targetProjectileReference = Projectile.GetProjectileGameObject(projectileId);

        return Runner.Spawn(targetProjectileReference, new Vector3(-100f, -100f, -100f), Quaternion.identity);
    }

    #endregion

    #region Despawning 
    /// <summary>
    /// Drops the server reference, then despawns; a missing reference is only logged and the object
    /// is still despawned.
    /// </summary>
    public void DespawnCharacterFinal(NetworkObject characterNetworkObject)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to despawn a unit");
            return;
        }

        bool success = welbevexCharacterControllerReferences.Remove(characterNetworkObject);

        if (!success)
        {
            Debug.Log("Despawned character, but character reference not found in reference list. Maybe error");
        }

        Runner.Despawn(characterNetworkObject);
    }

    /// <summary>
    /// Frees only the pathfinding cell; the network object is left alone.
    /// </summary>
    public void DespawnCharacterFromGrid(GridPosition position)
    {
        PathfindingController.Instance.CharacterDespawnOnGrid(position);
    }

    #endregion

    /// <summary>
    /// Walls spawn without an input-authority player and are registered on the pathfinding grid
    /// before replication.
    /// </summary>
    public void SpawnWall(GridPosition position)
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a Wall");
            return;
        }

        Runner.Spawn(wallPrefab,
                     new Vector3(position.x * GridMakerConstants.cellSize, 1f, position.y * GridMakerConstants.cellSize),
                     Quaternion.identity,
                     default,
                     (Runner, NO) => { WallControllerInitialize_BeforeSpawn(Runner, NO, position, 0); });
    }


    private void WallControllerInitialize_BeforeSpawn(NetworkRunner runner, NetworkObject NO, GridPosition gridPosition, int wallId)
    {
        PathfindingController.Instance.WallSpawnOnGrid(gridPosition, NO.Id);
    }

    #region Callbacks
    /// <summary>
    /// Reads the new holder, loads the old state to read the previous one, then restores the new
    /// state before raising the event with (previous, new) and updating the local-turn flag.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public static void OnTurnChange(Changed<MainGameplayController> mgc)
    {
        int next = (int) mgc.Behaviour.CurrentPlayerTurn;
        mgc.LoadOld();
        int current = (int)mgc.Behaviour.CurrentPlayerTurn;
        var endTurnChangeArgs = new TurnChangeEventPrimitiveArgs(current, next);

        mgc.LoadNew();
        mgc.Behaviour.OnTurnEndPrimitiveEvent?.Invoke(mgc.Behaviour, endTurnChangeArgs);

        mgc.Behaviour.localPlayerTurn.Value = (mgc.Behaviour.CurrentPlayerTurn == mgc.Behaviour.Runner.LocalPlayer);

        Debug.Log($"It is now {mgc.Behaviour.CurrentPlayerTurn}'s turn (you are {mgc.Behaviour.Runner.LocalPlayer})");
    }

    /// <summary>
    /// Raises the animations-resolved event only on a false-to-true transition of IsInputValid.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public static void OnInputAvailable(Changed<MainGameplayController> mgc)
    {
        mgc.LoadOld();
        bool old = mgc.Behaviour.IsInputValid;
        mgc.LoadNew();

        if (!old && mgc.Behaviour.IsInputValid)
        {
            mgc.Behaviour.OnAnimationsResolvePrimitiveEvent?.Invoke(mgc.Behaviour, EventArgs.Empty);
        }
    }

    #endregion


    /// <summary>
    /// Mirrors the turn holder and remaining time into shared variables each frame, writing only on
    /// change; the time reads -1 when the timer is not running.
    /// </summary>
    private void Update()
    {
        if (currentPlayerTurnRef.Value != CurrentPlayerTurn) 
        {
            currentPlayerTurnRef.Value = CurrentPlayerTurn; 
        }

        var remainingTimeOp = TurnTimer.RemainingTime(Runner);
        float remainingTime = remainingTimeOp.HasValue ? remainingTimeOp.Value : -1;

        if (turnTimerValue.Value != remainingTime)
        {
            turnTimerValue.Value = remainingTime;
        }
    }


    #region Closed Networking
    /// <summary>
    /// Determines if the targeted player has lost all of their units to continue the game
    /// </summary>
    /// <param name="targetPlayer"></param>
    /// <returns></returns>
    private bool VictoryConditionCheck(PlayerRef targetPlayer)
    {
        var conditionCount = 0;
        foreach ((var cno, var cont) in welbevexCharacterControllerReferences)
        {
            if (cont.Faction == 101)
            {
                continue;
            }

            if (factionPlayerMap[cont.Faction].Contains(targetPlayer))
            {
                conditionCount++;
            }
        }

        Debug.Log($"I count {conditionCount} number of units");

        return conditionCount == 0;
        
    }

    /// <summary>
    /// Server-only single draw through the player's controller.
    /// </summary>
    private void DrawCard(PlayerRef player)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        var playerController = playerControllerReferences[player];
        playerController.DrawCard();
    }

    /// <summary>
    /// Must be ran server
    /// </summary>
    private void InitialCardDraw(PlayerRef player)
    {
        if (!HasStateAuthority)
        {
            return;
        }

        foreach (var card in StaticGameProperties.INITIAL_CARDS)
        {
            var playerController = playerControllerReferences[player];
            playerController.InitialDrawSpecificCard(card);
        }
    }

    public void InstantiateWalls()
    {
        if (!HasStateAuthority)
        {
            Log.Debug("Non-State Authority attempting to spawn a wall. Wrong.");
            return;
        }
    }

    #endregion

    #region Callbacks 

    /// <summary>
    /// Ignores players outside activePlayers; otherwise removes them and, if they hold the turn,
    /// ends it in their name so the normal end-turn flow skips past them.
    /// </summary>
    private void OnPlayerDisconnect_UpdateGame(PlayerRef pref)
    {
        if (!activePlayers.Contains(pref)) // Players who are disconnected from spectate mode shouldn't trigger this
        {
            Debug.Log("[Server] ActivePlayerList didn't contain the disconnected player (maybe spectator");
            return;
        }

        activePlayers.Remove(pref);

        // Only if they play is the current player. 
        if (turnSystem.GetCurrentPlayerTurn() == pref)
        {
            RPC_EndTurn(pref); // This call should be exactly the same as a regular end turn call as far as the game is concerned.
        }
    }

    #endregion

    #region Callback Methods

    /// <summary>
    /// The remaining callbacks are empty implementations of INetworkRunnerCallbacks; only
    /// OnPlayerLeft has behaviour.
    /// </summary>
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player) { 
        OnPlayerDisconnect_UpdateGame(player);
    }

    public void OnInput(NetworkRunner runner, NetworkInput input) { }
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
    public void OnConnectedToServer(NetworkRunner runner) { }
    public void OnDisconnectedFromServer(NetworkRunner runner) { }
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
    public void OnConnectFailed(NetworkRunner runner, Fusion.Sockets.NetAddress remoteAddress, Fusion.Sockets.NetConnectFailedReason reason) { }
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data) { }
    public void OnSceneLoadDone(NetworkRunner runner) { }
    public void OnSceneLoadStart(NetworkRunner runner) { }
    #endregion

}
