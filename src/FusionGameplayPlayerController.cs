/*
 * Holds one player's stamina, buffs, deck and hand in a networked card game. The state authority
 * owns the deck list and edits the networked hand arrays: PlayerHand holds card ids and
 * PlayerCardHandPositions holds display order. A hand-change callback then rebuilds
 * localPlayerHand, the card-action objects that actually run cards. On the owning client it also
 * copies the hand into shared variables and raises handUpdatedEvent. Buffs live both as ids in the
 * networked Buffs array and as Buff objects in ServerBuffList, linked by slot index, and each list
 * change recomputes the blocking flags and the stamina modifier.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public partial class FusionGameplayPlayerController : NetworkBehaviour, IFactionSystem, IStaminaSystem, IBuffSystem, IPlayer, ICardSystem
{
    /// <summary>
    /// Set only on the client holding input authority, so it always refers to that client's own
    /// player.
    /// </summary>
    public static FusionGameplayPlayerController Instance;
    //property implementations
    public int ReplenishStaminaModifier { get; set; }

    //Action Events

    [SerializeField]
    private BoolReference isLocalPlayerTurn;

    [SerializeField]
    private IntegerArrayVariable handIds;

    [SerializeField]
    private IntegerArrayVariable handPositions;
    [SerializeField]
    private UnityEvent handUpdatedEvent;

    [SerializeField]
    private UnityEvent endTurnEvent;

    [SerializeField]
    private UnityEvent acknowledgeEvent;

    public void ReplenishStamina()
    {
        CurrentStamina = MaxStamina;
    }

    public void SetMaxStamina(int value)
    {
        MaxStamina = value;
    }

    public void SetCurrentStamina(int value)
    {
        CurrentStamina = value;
    }

    //actual fields implemented by IBuffSystem interface
    private readonly List<Buff> serverBuffList = new();

    public List<Buff> ServerBuffList => serverBuffList;
    public event EventHandler OnBuffListChanged;

    //event subscriptions
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionSecretTrigger;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionCounter;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionInvoke;
    public event EventHandler<PlayerActionEventArgs> OnPlayerActionEnd;
    /// <summary>
    /// Filled by InitializeDeck on the state authority; index 0 is the top card that DrawCard
    /// takes.
    /// </summary>
    public List<int> ServerSidePlayerDeck { get; set; }

    //internal fields
    //local hand after sync (used for card-playing and domain checking purpose)
    private readonly ICardAction[] localPlayerHand = new ICardAction[] { ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank(), ICardAction.GetBlank() };

    //helper fields
    public ICardAction[] GetLocalPlayerHand()
    {
        // Returns the live array rather than a copy, so callers see later syncs and share the same
        // card-action objects.
        return localPlayerHand;
    }

    public int[] GetPlayerCardHandPositions()
    {
        // ToArray makes a copy, so editing the result does not touch the networked positions.
        return PlayerCardHandPositions.ToArray();
    }

    public override void Spawned()
    {
        base.Spawned();
        if (HasInputAuthority)
        {
            // A second input-authority spawn logs and returns here, which also skips the
            // state-authority setup and the ready-check RPC below.
            if(Instance != null)
            {
                Debug.Log("More that one playerController for the same player MAJOR ERROR");
                return;
            }
            Instance = this;
        }

        if (HasStateAuthority)
        {
            // An empty slot holds -1, so every hand position starts empty.
            for (int i = 0; i < PlayerCardHandPositions.Length; i++) PlayerCardHandPositions.Set(i, -1);
            // Computed once at spawn so the flags match the starting buff list; the handler
            // registered next keeps them current after every change.
            UpdatePlayerFromBuffs();
            OnBuffListChanged += FusionGameplayPlayerController_OnBuffListChanged;
        }

        if(HasInputAuthority)
        {
            // Sent last, after any authority setup above has run, to report this player's object
            // to the main controller.
            MainGameplayController.Instance.RPC_PlayerControllerReadyCheck(Object.InputAuthority);
        }
    }

    private void Update()
    {
        // Only the owning client reacts to the fullscreen key, so other players' copies ignore it.
        if (!HasInputAuthority) return;

        if (Input.GetKeyDown(KeyCode.F))
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
    }

    //buffs

    public Buff ApplyBuff(int buffId)
    {
        // Both failure paths return null, so callers must check the result before using the buff.
        if (!HasStateAuthority)
        {
            Debug.LogError("Non-state attempting to apply buffs");
            return null;
        }

        bool foundEmptySlot = false;
        int emptyIndex = -1;

        NetworkedBuff[] networkedBuffs = Buffs.ToArray();
        for (int i = 0; i < networkedBuffs.Length; i++)
        {
            // BuffId 0 marks a free slot, and the first one is taken; with slots 3 and 5 free,
            // index 3 is used.
            if (networkedBuffs[i].BuffId != 0) continue;
            
            emptyIndex = i;
            foundEmptySlot = true;
            break;
        }
            
        if (!foundEmptySlot)
        {
            Debug.LogError("Buff Array is at full capacity. Unable to add another buff to this unit");
            return null;
        }

        Debug.Log($"Applying server-synched-buff on index: {emptyIndex} with buff id {buffId}");
        Buffs.Set(emptyIndex, new NetworkedBuff(buffId));

        Debug.Log($"Applying server-buff on buff index: {emptyIndex}");
        // The slot index is stored on the Buff so RemoveBuff can later find the object that
        // belongs to a networked slot.
        var buff = Buff.InstantiateBuff(this, buffId, emptyIndex);

        ServerBuffList.Add(buff);
        // Raising this reruns UpdatePlayerFromBuffs through the handler added in Spawned.
        OnBuffListChanged?.Invoke(this, EventArgs.Empty);

        return buff;
    }

    public void RemoveBuff(int index)
    {
        if (Buffs.Get(index).BuffId == 0)
        {
            Debug.LogError("Attempting to remove buff, but synchronized buff is already id=0 (blank). Something wrong here");
            return;
        }

        // The networked slot is cleared first; the checks below only decide whether the matching
        // Buff object also leaves the list.
        Buffs.Set(index, new NetworkedBuff(0));

        // Exactly one Buff object is expected per slot index, because ApplyBuff gives each new
        // buff the free slot it filled.
        var buff = ServerBuffList.Where(b => b.BuffIndex == index).ToArray();
        
        if(buff.Length > 1)
        {
            Debug.LogError("More than 1 buff with that index, not sure which to remove, ERROR");
            return;
        }

        if (buff.Length < 1)
        {
            Debug.LogError("No buff with that index found in server-side buff list, ERROR");
            return;
        }

        serverBuffList.Remove(buff[0]);

        OnBuffListChanged?.Invoke(this, EventArgs.Empty);
    }

    public void RemoveAllBuffs()
    {
        int index = 0; //need to remove indexes on the server side, while doing so, the buffs shift to the left instead reducing size
        // Only buffs whose BuffApplierType is ALL are passed to their own RemoveBuff; other buffs
        // are stepped over, and the index is not advanced after a removal call.
        while(serverBuffList.Count > index)
        {
            if (serverBuffList[index].BuffApplierType != BuffApplierType.ALL)
            {
                index++;
                continue;
            }

            serverBuffList[index].RemoveBuff();
        }
    }

    /// <summary>
    /// Returns every networked slot holding buffId, in slot order, or an empty array when none
    /// match; asking for 0 lists the free slots.
    /// </summary>
    public int[] FindBuffPrimitive(int buffId)
    {

        List<int> indexes = new();

        for (int i = 0; i < Buffs.Length; i++)
        {
            if (Buffs[i].BuffId == buffId)
            {
                indexes.Add(i);
            }

        }

        return indexes.ToArray();

    }

    private void FusionGameplayPlayerController_OnBuffListChanged(object sender, EventArgs e)
    {
        UpdatePlayerFromBuffs();
    }

    private void UpdatePlayerFromBuffs()
    {
        // Going through the IPlayer reference reaches the interface's flag members even if they
        // are implemented explicitly.
        IPlayer player = this;

        bool isMoveActionBlockedPlayer = false;
        bool isAttackActionBlockedPlayer = false;
        bool isSpecialActionBlockedPlayer = false;
        bool isPlayerActionBlockedPlayer = false;
        bool playerActionCounteredPlayer = false;
        int replenishStaminaModifier = 0;

        foreach (Buff buff in ServerBuffList)
        {
            // Cases are tested top to bottom, so a buff that fits more than one pattern is handled
            // only by the first matching case.
            switch (buff)
            {
                case MoveActionBlockPlayer moveBlocked:
                    isMoveActionBlockedPlayer = isMoveActionBlockedPlayer || moveBlocked.IsMoveActionBlockedPlayer;
                    break;

                case AttackActionBlockPlayer attackBlocked:
                    isAttackActionBlockedPlayer = isAttackActionBlockedPlayer || attackBlocked.IsAttackActionBlockedPlayer;
                    break;

                case SpecialActionBlockPlayer specialBlocked:
                    isSpecialActionBlockedPlayer = isSpecialActionBlockedPlayer || specialBlocked.IsSpecialActionBlockedPlayer;
                    break;

                case PlayerActionBlockPlayer playerBlocked:
                    isPlayerActionBlockedPlayer = isPlayerActionBlockedPlayer || playerBlocked.IsPlayerActionBlockedPlayer;
                    break;

                case Secret:
                    Debug.Log("Buff is a secret, continuing to next");
                    break;

                case PlayerActionCounterBuff playerCounter:
                    playerActionCounteredPlayer = playerActionCounteredPlayer || playerCounter.IsPlayerActionCountered;
                    break;

                case ReplenishStaminaModifierBuff replenishModifier:
                    // Modifiers add up: buffs of +1 and −2 give a ReplenishStaminaModifier of −1.
                    replenishStaminaModifier += replenishModifier.staminaModifier;
                    break;

                default:
                    Debug.LogError("That buff is not a recognized type, major error here");
                    break;
            }
        }

        // All results are rewritten on every run, so once a flag's last buff is removed it drops
        // back to false, and the modifier drops back to 0.
        player.MovementBlockedPlayer = isMoveActionBlockedPlayer;
        player.AttackBlockedPlayer = isAttackActionBlockedPlayer;
        player.SpecialBlockedPlayer = isSpecialActionBlockedPlayer;
        player.PlayerActionBlockedPlayer = isPlayerActionBlockedPlayer;
        player.PlayerActionCounteredPlayer = playerActionCounteredPlayer;
        ReplenishStaminaModifier = replenishStaminaModifier;
    }

    public ICardAction GetLocalPlayerCard(int handIndex)
    {
        // handIndex must be a valid slot; an empty slot returns its blank action, not null.
        return localPlayerHand[handIndex];
    }

    public void DrawCard()
    {
        if (!HasStateAuthority) return;

        // An empty deck leaves the hand and CurrentDeckSize unchanged.
        if (ServerSidePlayerDeck.Count == 0)
        {
            Debug.Log("No cards found in deck (deck is likely empty/drawn out");
            return; //no cards in deck
        }

        int topCard = ServerSidePlayerDeck[0];
        ServerSidePlayerDeck.RemoveAt(0);
        CurrentDeckSize = ServerSidePlayerDeck.Count;

        //find an empty slot in player's hand

        int emptyHandIndex = -1;
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            // A card id of 0 marks an empty hand slot.
            if (PlayerHand[i] != 0) continue;

            emptyHandIndex = i;
            break;
        }

        if (emptyHandIndex == -1)
        {
            Debug.Log("Hand is full, no card drawn");
            return;
        }

        // A new card goes after the highest position: with all slots at −1 it gets 0, and with
        // positions 0, 1 and 2 used it gets 3.
        var lastIndex = PlayerCardHandPositions.ToArray().Max();
        PlayerHand.Set(emptyHandIndex, topCard);
        PlayerCardHandPositions.Set(emptyHandIndex, lastIndex + 1);
    }

    /// <summary>
    /// On the state authority, moves one random deck card of the requested kind into the first
    /// empty hand slot. ClassOne, ClassTwo and ClassThree mean Unit cards costing 1, 2 or 3
    /// stamina, and Action means any Action card.
    /// </summary>
    public void InitialDrawSpecificCard(InitialCardType initialCardType)
    {
        if(!HasStateAuthority) return;

        var random = new System.Random();

        List<int> respectiveCardIndexes = new();
        switch (initialCardType)
        {
            case InitialCardType.ClassOne:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardToCheck = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardToCheck.Type != CardType.Unit) continue;
                    if (cardToCheck.StaminaCost != 1) continue;

                    respectiveCardIndexes.Add(i);
                }
                break;

            case InitialCardType.ClassTwo:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardToCheck = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardToCheck.Type != CardType.Unit) continue;
                    if (cardToCheck.StaminaCost != 2) continue;

                    respectiveCardIndexes.Add(i);
                }
                break;

            case InitialCardType.ClassThree:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardToCheck = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardToCheck.Type != CardType.Unit) continue;
                    if (cardToCheck.StaminaCost != 3) continue;

                    respectiveCardIndexes.Add(i);
                }
                break;

            case InitialCardType.Action:
                for (int i = 0; i < ServerSidePlayerDeck.Count; i++)
                {
                    var cardToCheck = CardModel.GetCardData(ServerSidePlayerDeck[i]);
                    if (cardToCheck.Type != CardType.Action) continue;

                    respectiveCardIndexes.Add(i);
                }
                break;

            default:
                Debug.LogError("Case not accounted for in initial draw, Error");
                return;
        }

        // If no deck card matches, the method logs the missing kind and returns, leaving the deck
        // unchanged.
        if (respectiveCardIndexes.Count == 0)
        {
            var missingCardType
                = initialCardType switch
                    {
                        InitialCardType.ClassOne => "class one",
                        InitialCardType.ClassTwo => "class two",
                        InitialCardType.ClassThree => "class three",
                        InitialCardType.Action => "action",
                        _ => "Null?"
                    };

            Debug.Log("Error, one of the initial card-types is not present in the player's deck, likely faulty deck-building. Cannot execute initial draw. " + missingCardType);
            return; //no cards of that type in deck

        }

        // The upper bound is exclusive, so with 4 matches index is 0 to 3; the stored deck index
        // is then used both to read the card and to remove it.
        var index = random.Next(0, respectiveCardIndexes.Count);
        var cardId = ServerSidePlayerDeck[respectiveCardIndexes[index]];
        ServerSidePlayerDeck.RemoveAt(respectiveCardIndexes[index]);
        CurrentDeckSize = ServerSidePlayerDeck.Count;

        // The deck is reshuffled after the chosen card leaves it, so the later top-of-deck draws
        // do not follow the original order.
        ShuffleDeck();

        //find an empty slot in player's hand to place
        var emptyHandIndex = -1;
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            if (PlayerHand[i] != 0) continue;

            emptyHandIndex = i;
            break;
        }

        if (emptyHandIndex == -1)
        {
            Debug.LogError("Hand is full, no card drawn. This shouldn't be possible in initial draw.");
            return;
        }

        var lastIndex = PlayerCardHandPositions.ToArray().Max();
        PlayerHand.Set(emptyHandIndex, cardId);
        PlayerCardHandPositions.Set(emptyHandIndex, lastIndex + 1);
    }

    /// <summary>
    /// On the state authority, plays the card in hand slot cardIndex at the given grid targets. The
    /// card always leaves the hand, but its action runs only when the player is not countered.
    /// </summary>
    public void PlayCard(PlayerRef sender, GridPosition[] targetPositions, int cardIndex)
    {
        if (!HasStateAuthority) return;

        // The event args take the card from localPlayerHand before the slot is blanked, so every
        // handler sees the played card.
        PlayerActionEventArgs args = new(localPlayerHand[cardIndex], sender, targetPositions.Select(gp => new GridPositionFusion(gp)).ToArray());
        // Secret triggers run before the counter flag is read, so anything their subscribers
        // change is already in effect for the check below.
        OnPlayerActionSecretTrigger?.Invoke(this, args);

        // A countered card is discarded and the counter event fires, but the card's action and the
        // Invoke and End events are skipped.
        if (PlayerActionCounteredPlayer)
        {
            Debug.Log("Player attempted to play a card and it was countered. Not calling Invoke and removing card from hand");
            OnPlayerActionCounter?.Invoke(this, args);

            //remove card
            PlayerHand.Set(cardIndex, 0); //blank

            //rearrange player hand positions
            var removedHandPosition = PlayerCardHandPositions[cardIndex];
            PlayerCardHandPositions.Set(cardIndex, -1);
            
            // Later positions close the gap: removing position 1 from 0, 1, 2 and 3 leaves 0, 1
            // and 2. Empty slots stay at −1 because −1 is never above the removed position.
            for (int i = 0; i < PlayerCardHandPositions.Length; i++)
            {
                if (PlayerCardHandPositions[i] <= removedHandPosition) continue;
                PlayerCardHandPositions.Set(i, PlayerCardHandPositions[i] - 1);
            }

            return;
        }

        //remove card
        PlayerHand.Set(cardIndex, 0); //blank

        //rearrange player hand positions
        var removedPosition = PlayerCardHandPositions[cardIndex];
        PlayerCardHandPositions.Set(cardIndex, -1);
        
        for (int i = 0; i < PlayerCardHandPositions.Length; i++)
        {
            if (PlayerCardHandPositions[i] <= removedPosition) continue;
            PlayerCardHandPositions.Set(i, PlayerCardHandPositions[i] - 1);
        }

        // The action comes from the local copy, because the PlayerHand slot was already set to 0
        // above.
        localPlayerHand[cardIndex].Invoke(sender, targetPositions);
        
        // Invoke subscribers are notified after the card's effect has run, and End always follows
        // them.
        OnPlayerActionInvoke?.Invoke(this, args);
        OnPlayerActionEnd?.Invoke(this, args);
    }

    public void ShuffleDeck()
    {
        if (!HasStateAuthority) return;

        ServerSidePlayerDeck.Shuffle();
    }

    public void InitializeDeck(int[] deck)
    {
        if (!HasStateAuthority) return;

        // The incoming array is copied into a new list, so later draws and shuffles do not change
        // the caller's array.
        ServerSidePlayerDeck = new List<int>(deck);
        CurrentDeckSize = ServerSidePlayerDeck.Count;
    }

    //Hand Updated networked callback methods
    public static void OnServerHandChangeCallback(Changed<FusionGameplayPlayerController> changed)
    {
        // Static change callback in Fusion's Changed<T> style; Behaviour is the controller whose
        // networked hand changed.
        changed.Behaviour.SyncLocalHand();
    }

    private void SyncLocalHand()
    {
        for (int i = 0; i < PlayerHand.Length; i++)
        {
            //if the network hand id does not align with localHand then a sync is required
            if (!(PlayerHand[i] == localPlayerHand[i].CardId))
            {
                if(PlayerHand[i] == 0)
                {
                    localPlayerHand[i] = ICardAction.GetBlank();
                }
                else
                {
                    // The card data names the action type, and a new instance is created from it
                    // and bound to this controller through Setup before it is stored.
                    var cardModelAction = Activator.CreateInstance(CardModel.GetCardData(PlayerHand[i]).CardAction) as ICardAction;
                    cardModelAction.Setup(this);
                    localPlayerHand[i] = cardModelAction; //create instance of that card action using reflection
                }
            }
        }

        string output = "";
        foreach (var card in localPlayerHand)
        {
            if (card == null)
                output = " blank | ";
            else
                output += card.CardId + " | ";
        }

        output += "\nAt Indices: ";

        foreach (var pos in PlayerCardHandPositions)
        {
            output += pos + " | ";
        }

        Debug.Log($"{Object.InputAuthority.RawEncoded}'s new hand: " + output);

        // Only the owning client publishes the hand, copying ids and positions into the shared
        // variables before raising handUpdatedEvent so listeners read current values.
        if (HasInputAuthority)
        {
            handIds.Value = PlayerHand.ToArray();
            handPositions.Value = PlayerCardHandPositions.ToArray();
            Debug.Log("updated and doing");
            handUpdatedEvent.Invoke();
        }
        
    }

    /// <summary>
    /// Sent by the state authority and executed only on the owning player's client, where it raises
    /// the end-turn event.
    /// </summary>
    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_ForceEndTurn()
    {
        endTurnEvent.Invoke();
    }

    [Rpc(RpcSources.StateAuthority, RpcTargets.InputAuthority)]
    public void RPC_Acknowledge()
    {
        acknowledgeEvent.Invoke();
    }
}
