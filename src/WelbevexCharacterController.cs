/*
 * Drives one networked game piece: it holds its synced stats, grid position and buff slots, builds
 * its move, attack, special, entry and encore behaviours when spawned, and plays animations from
 * networked counters and flags. Changes to state are made only on the peer with state authority.
 * Buffs live in two parallel places: a networked slot array that every peer sees and a server-side
 * list of Buff objects. Each time that list changes, the stats are recomputed from the base
 * values. Damage marks the piece dead, and a later animation-resolve event or a final hurt call
 * queues the death clip, then despawns it.
 */
using Fusion;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class WelbevexCharacterController : NetworkBehaviour, IHealthSystem, IFactionSystem, IStaminaSystem, ICharacter, IBuffSystem, IStatusEffectSystem, IAuraSystem, IEntryEncoreSystem
{
    //NETWORKED VARIABLES:

    //Grid Position
    [Networked] private GridPositionFusion CurrentPosition { get; set; }
    /// <summary>
    /// Not read anywhere in this class.
    /// </summary>
    [field: SerializeField] public int ReplenishStaminaModifier { get; set; }
    /// <summary>
    /// Refills stamina to whatever MaxStamina holds right now. For example, with MaxStamina 5 and
    /// CurrentStamina 1, stamina becomes 5.
    /// </summary>
    public void ReplenishStamina() { CurrentStamina = MaxStamina; }
    //Character Player Network Authority Color
    [Networked, SerializeField] public Color characterColor { get; set; }

    //Allows us to set the maxStamina (primarily for a master card's buff)
    public void SetMaxStamina(int value)
    {
        // Only the maximum changes here. CurrentStamina is not clamped, so it can be left above a
        // lowered maximum until ReplenishStamina or SetCurrentStamina runs.
        MaxStamina = value;
    }

    //Allows us to set the current stamina
    public void SetCurrentStamina(int value)
    {
        // No range check: values above MaxStamina or below zero are stored as given.
        CurrentStamina = value;
    }

    //All actions for the character, use GetAction()
    public Dictionary<ActionKeys, List<IWelbevexAction>> Actions { get; set; }

    //Network Sync
    [Networked, SerializeField] public int Faction { get; set; }

    //Stamina items
    [Networked, SerializeField] public int CurrentStamina { get; set; }
    [Networked, SerializeField] public int MaxStamina { get; set; }

    //Character Information
    [Networked, SerializeField] public int CharacterId { get; set; }
    [Networked, Capacity(32), SerializeField] public NetworkString<_32> Name { get; set; }
    [Networked, Capacity(32), SerializeField] public NetworkString<_32> ClassName { get; set; }

    //Movement Action Information
    [Networked, SerializeField] public int MovementType { get; set; }
    [Networked, SerializeField] public int MovementRange { get; set; }
    [Networked, SerializeField] public int BaseMovementRange { get; set; }

    //Movement Special Requirement Changes
    [Networked, SerializeField] public NetworkBool MovementBlockedCharacter { get; set; }
    [Networked, SerializeField] public NetworkBool AttackBlockedCharacter { get; set; }
    [Networked, SerializeField] public NetworkBool SpecialBlockedCharacter { get; set; }
    [Networked, SerializeField] public NetworkBool MovementCountered { get; set; }
    [Networked, SerializeField] public NetworkBool AttackCountered { get; set; }
    [Networked, SerializeField] public NetworkBool SpecialCountered { get; set; }

    //Attack Action Information
    [Networked, SerializeField] public int AttackType { get; set; }
    [Networked, SerializeField] public int AttackRange { get; set; }
    [Networked, SerializeField] public int BaseAttackRange { get; set; }
    [Networked, SerializeField] public int AttackDamage { get; set; }
    [Networked, SerializeField] public int BaseAttackDamage { get; set; }

    //Health Type Availability
    [Networked, SerializeField] public int HealthType { get; set; }
    [Networked, SerializeField] public int BaseMaxHealth { get; set; }
    [Networked, SerializeField] public int CurrentMaxHealth { get; set; }

    //Special Action Information
    [Networked, SerializeField] public int SpecialType { get; set; }

    //Health Information
    [Networked, SerializeField] public int CurrentHealth { get; set; }

    //Disornable status effects
    [Networked, SerializeField] public NetworkBool Snared { get; set; }
    [Networked, SerializeField] public NetworkBool Disarmed { get; set; }
    [Networked, SerializeField] public NetworkBool Untargetable { get; set; }
    [Networked, SerializeField] public NetworkBool AllNegativeStatusImmune { get; set; }

    //Aura status effects
    [Networked, Capacity(64), SerializeField] public NetworkArray<NetworkedBuff> Buffs { get; }
    /// <summary>
    /// Each of these counters is raised by one on the authority for each animation request. The
    /// matching _lastVisible field holds the last count this peer has played, and Render compares
    /// the two.
    /// </summary>
    [Networked] private int AttackCount { get; set; }
    private int _lastVisibleAttack;
    [Networked] private int SpecialCount { get; set; }
    private int _lastVisibleSpecial;
    [Networked] private int HurtCount { get; set; }
    private int _lastVisibleHurt;
    [Networked] private int EntryCount { get; set; }
    private int _lastVisibleEntry;
    [Networked] private int EncoreCount { get; set; }
    private int _lastVisibleEncore;

    /// <summary>
    /// Local and not networked. Only Damage on the authority sets Dead. The death-animation paths
    /// read it to choose between the death clip and a hurt reaction.
    /// </summary>
    private enum DeathStatus
    {
        None,
        Dead
    }


    private DeathStatus deathStatus = DeathStatus.None;



    /// <summary>
    /// The Buff objects that back the non-zero slots of Buffs. Each one carries its slot as
    /// BuffIndex, which RemoveBuff uses to match it. This list is changed only by ApplyBuff and
    /// RemoveBuff on the authority, so other peers see only the networked slot ids.
    /// </summary>
    private readonly List<Buff> serverBuffList = new List<Buff>();
    public event EventHandler<HealthEventArgs> OnHealthChange;
    public event EventHandler<DeathEventArgs> OnHealthDeath;



    public List<Buff> ServerBuffList => serverBuffList;
    public event EventHandler OnBuffListChanged;
    [Networked, SerializeField] public int CurrentAuraId { get; set; }
    /// <summary>
    /// Explicit interface member, so it can be reached only through an IAuraSystem cast, as
    /// InitializeAura does.
    /// </summary>
    Aura IAuraSystem.CurrentAura { get; set; }
    /// <summary>
    /// An aura id of 0 means the piece has no aura.
    /// </summary>
    bool IAuraSystem.HasAura()
    {
        return CurrentAuraId != 0;
    }


    //ANIMATION FOLLOWING

    public int EntryId { get; set; }
    public int EncoreId { get; set; }

    /// <summary>
    /// Built only on the state-authority peer in Spawned. On other peers it stays null, and the
    /// entry and encore trigger methods return early there anyway because of their authority check.
    /// </summary>
    private IEntry entryAction;
    private IEncore encoreAction;

    public IEntry GetEntryAction()
    {
        return entryAction;
    }

    public IEncore GetEncoreAction()
    {
        return encoreAction;
    }

    [SerializeField] private Renderer characterRenderer;

    [Networked, SerializeField] private NetworkBool Walking { get; set; }
    [Networked, SerializeField] private NetworkBool Death { get; set; }
    /// <summary>
    /// Holds the seven clips from defaultClipRefs, keyed by generic name. It is used to reset the
    /// override list before the bundle clips are applied.
    /// </summary>
    private Dictionary<string, AnimationClip> defaultClipMap = new Dictionary<string, AnimationClip>();
    /// <summary>
    /// The clips that are actually in effect, keyed by generic name: the defaults plus any bundle
    /// overrides. The *Animation methods and the death paths read clip lengths from here, so the
    /// keys "Attack Generic", "Special Generic", "Entry Generic" and "Death Generic" must exist
    /// before those calls.
    /// </summary>
    private Dictionary<string, AnimationClip> clipInformation = new Dictionary<string, AnimationClip>();
    //When updates happen, event is triggered which can subscribe
    //One for health status
    public event EventHandler OnUpdateCharacterUI;
    
    //Connected objects
    [SerializeField] private WelbevexInterface interfaceController;
    [SerializeField] private NetworkTransform welbevexNetworkTransform;
    [SerializeField] private Transform welbevexModel;
    [SerializeField] private Animator welbevexAnimator;
    /// <summary>
    /// Must hold at least seven clips in the order idle, move, attack, special, hurt, death, entry,
    /// because SetupAnimations reads them by fixed index.
    /// </summary>
    [SerializeField] AnimationClip[] defaultClipRefs;
    /// <summary>
    /// Serialized, so Unity shows it in the Inspector. Update rewrites it every frame with the
    /// non-empty buff ids.
    /// </summary>
    [SerializeField] int[] buffs;


    //Initialization
    public override void Spawned()
    {
        // Each peer builds the action components from the networked type ids. An id that the
        // lookup does not resolve leaves that key out of Actions, and GetAction then returns null
        // for it.
        Actions = new Dictionary<ActionKeys, List<IWelbevexAction>>();
        var moveType = IMovementAction.GetMovementType(MovementType);
        if(moveType != null) {
            IMovementAction move = gameObject.AddComponent(moveType) as IMovementAction;
            move.Setup(this);

            Actions[ActionKeys.MOVEMENT] = new List<IWelbevexAction> { move };
        }

        var attackType = IAttackAction.GetAttackType(AttackType);
        if (attackType != null)
        {
            IAttackAction attack = gameObject.AddComponent(attackType) as IAttackAction;
            attack.Setup(this);

            Actions[ActionKeys.ATTACK] = new List<IWelbevexAction> { attack };
        }
        var specialType = ISpecialAction.GetSpecialType(SpecialType);
        if (specialType != null)
        {
            ISpecialAction special = gameObject.AddComponent(specialType) as ISpecialAction;
            special.Setup(this);

            Actions[ActionKeys.SPECIAL] = new List<IWelbevexAction> { special };
        }

        // Runs before any animation method is used, because those methods read clip lengths from
        // clipInformation.
        SetupAnimations();

        //Animation Counts
        _lastVisibleAttack = AttackCount;
        // These snapshots mean a peer that spawns after counters were already raised does not
        // replay the old triggers on its first Render.
        _lastVisibleHurt = HurtCount;
        _lastVisibleSpecial = SpecialCount;
        _lastVisibleEntry = EntryCount;
        _lastVisibleEncore = EncoreCount;

        // Reading Renderer.material gives each renderer its own material instance, so the outline
        // color is set per piece and does not touch a shared asset.
        foreach (var r in transform.GetComponentsInChildren<Renderer>()) {
            r.material.SetColor("_OutlineColor", characterColor);
        }

        // Entry and encore objects, the aura, buff-driven stats and the event subscriptions are
        // set up only on the peer that owns the state.
        if (HasStateAuthority) {
            var entry = IEntry.GetEntryType(EntryId);
            if(entry == null)
            {
                Debug.LogError("Entry is null, character will TPOSE");
            }
            // If no entry type is found, the error is logged and the character has no entry action.
            entryAction = entry == null ? null : Activator.CreateInstance(entry) as IEntry;
            entryAction?.Setup(this);

            // Unlike the entry, a missing encore type is not logged. encoreAction simply stays
            // null.
            var encore = IEncore.GetEncoreType(EncoreId);
            if(encore != null)
            {
                encoreAction = Activator.CreateInstance(encore) as IEncore;
                encoreAction.Setup(this);
            }


            // The stats are computed after the aura is created. That way, buffs the aura adds on
            // creation (if it adds any) are already in ServerBuffList.
            InitializeAura();

            //First time refresh UI upon spawn
            UpdateCharacterFromBuffs();

            //Change buffs and character types on buff changes

            OnBuffListChanged += WelbevexCharacterController_OnBuffListChanged;
            // The controller may not exist yet. In that case this piece never gets the resolve
            // callback, so the UI refresh and death handling in UpdateUI_OnAnimationResolve do not
            // happen for it.
            if(MainGameplayController.Instance != null) {
                MainGameplayController.Instance.OnAnimationsResolvePrimitiveEvent += UpdateUI_OnAnimationResolve;
            }
            // Every peer raises OnUpdateCharacterUI once, so the UI starts from the spawned state.
            RPC_UpdateCharacterInterface();
        }
    }

    /// <summary>
    /// Runs every frame on every peer and allocates a new list each time. Empty slots (id 0) are
    /// dropped, so the array holds only occupied buff ids, in slot order.
    /// </summary>
    void Update()
    {
        List<int> buffIds = new List<int>();
        foreach(var networkedBuff in Buffs)
        {
            if(networkedBuff.BuffId != 0)
            {
                buffIds.Add(networkedBuff.BuffId);
            }
        }
        buffs = buffIds.ToArray();
    }

    /// <summary>
    /// Runs on the authority when the gameplay controller signals that animations have resolved.
    /// </summary>
    private void UpdateUI_OnAnimationResolve(object o, EventArgs e)
    {
        RPC_UpdateCharacterInterface(); //Need this guy, was doing this on end of every movement
        // The !Death guard makes sure the death clip is queued only once. Setting Death also makes
        // every peer's Render switch the animator into its death state.
        if(deathStatus != DeathStatus.None && !Death)
        {
            switch (deathStatus)
            {
                case DeathStatus.Dead:
                    Death = true;
                    // The queued coroutine waits the death clip's length and then calls
                    // CharacterDestroy.
                    MainGameplayController.Instance.EnqueueConcurrentAnimation(DeathAnimation(clipInformation["Death Generic"].length));
                    break;
            }
        }
    }

    //Public primitive for updating the UI state on all the clients locally, eliminating animation glitch
    [Rpc(RpcSources.StateAuthority, RpcTargets.All)]
    public void RPC_UpdateCharacterInterface() => OnUpdateCharacterUI?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Runs only on the authority, so CurrentAura is set on that peer alone.
    /// </summary>
    private void InitializeAura()
    {   
        //Instaniate to nothing on passed in status for ALL, setter & getter for curent Aura property, Instantiate an aura to this scripts child
        if (((IAuraSystem)this).HasAura())
        {
            ((IAuraSystem)this).CurrentAura = Aura.InstantiateAura(CurrentAuraId, this);
        }
    }

    //Use for cosmetic effects only
    public override void Render()
    {
        // Networked flags are copied straight into animator bools. Root motion is turned off while
        // walking, presumably so the movement comes from NetworkTransform and not from the clip.
        welbevexAnimator.SetBool("Move", Walking);
        SetRootMotion(!Walking);
        welbevexAnimator.SetBool("Death", Death);
        // Attack, special, hurt, entry and encore replay as edge-detected counters. The authority bumps a
        // networked count, and each peer fires the trigger once when its count passes the last
        // value it rendered, so a late joiner does not replay old ones.
        if(AttackCount > _lastVisibleAttack) {
            // A jump of several counts in one frame still fires one trigger. For example, if
            // AttackCount goes from 3 to 5 between renders, "Attack" is set once and then
            // _lastVisibleAttack becomes 5.
            welbevexAnimator.SetTrigger("Attack");
        }
        _lastVisibleAttack = AttackCount;
        if (SpecialCount > _lastVisibleSpecial) {
            welbevexAnimator.SetTrigger("Special");
        }
        _lastVisibleSpecial = SpecialCount;
        if (HurtCount > _lastVisibleHurt) {
            welbevexAnimator.SetTrigger("Hurt");
        }
        _lastVisibleHurt = HurtCount;
        if (EntryCount > _lastVisibleEntry) {
            welbevexAnimator.SetTrigger("Entry");
        }
        _lastVisibleEntry = EntryCount;
        if (EncoreCount > _lastVisibleEncore) {
            welbevexAnimator.SetTrigger("Encore");
        }
        _lastVisibleEncore = EncoreCount;
    }

    public IWelbevexAction GetAction(ActionKeys action)
    {
        // Returns the first action stored under the key. A missing key falls back to a one-element
        // list holding null, so the result is null.
        return Actions.GetValueOrDefault(action, new List<IWelbevexAction> { null })[0];
    }

    /// <summary>
    /// True only when a special action type was resolved in Spawned.
    /// </summary>
    public bool HasSpecialAction()
    {
        return GetAction(ActionKeys.SPECIAL) != null;
    }

    public GridPosition GetGridPosition()
    {
        // Converts the networked position struct into the plain GridPosition type used by callers.
        return new GridPosition(CurrentPosition.X, CurrentPosition.Y);
    }

    //Updateable
    public void SetGridPosition(GridPositionFusion newPosition)
    {
        CurrentPosition = newPosition;
    }

    //Public availability to add a buff to a character piece
    public Buff ApplyBuff(int buffId)
    {
        //Prevent UI attempts to apply buffs when not state holder, have a nice error message in place also
        if(!HasStateAuthority)
        {
            // Non-authority callers get null and nothing changes.
            Debug.LogError("Non-state attempting to apply buffs");
            return null;
        }
        //First we need to find an empty buff slot
        int emptyBuffIndex = -1;
        // Takes the first free slot, where an id of 0 means empty. For example, if slots 0 and 1
        // hold buffs and slot 2 is empty, the index is 2.
        NetworkedBuff[] netBuffArray = Buffs.ToArray();
        for (int x = 0; x < netBuffArray.Length; x++)
        {
            if (netBuffArray[x].BuffId == 0)
            {
                emptyBuffIndex = x;
                break;
            }
        }

        // All 64 slots are full, so nothing is written and the caller gets null.
        if (emptyBuffIndex == -1)
        {
            Debug.LogError("Buff Array is at full capacity. Unable to add another buff to this unit");
            return null;
        }


        //Get that buff sweet id
        Debug.Log($"Applying server-synched-buff on index: {emptyBuffIndex} with buff id {buffId}");
        // The networked slot is written before the Buff object is made, so other peers see the id
        // even though only this peer holds the object.
        Buffs.Set(emptyBuffIndex, new NetworkedBuff(buffId));

        //Dont need 4th parameter anymore, we get the index from NetworkedBuffs automatically
        Debug.Log($"Applying server-buff on buff index: {emptyBuffIndex}");
        // The slot index is passed in so that the Buff's BuffIndex matches its slot. RemoveBuff
        // relies on that link.
        Buff newBuff = Buff.InstantiateBuff(this, buffId, emptyBuffIndex); //Soucre Welbevex Character Controller

        // Raising OnBuffListChanged right after this recomputes the stats through
        // UpdateCharacterFromBuffs.
        ServerBuffList.Add(newBuff);
        //Also will update the server buff list that is only server relevant (holds the actual class module for the buff, as well as all the data, sync the module data as well as index in buffs[] must be server side)
        OnBuffListChanged?.Invoke(this, EventArgs.Empty);

        return newBuff;
    }


    //This is a Server Buff Removal System
    public void RemoveBuff(int index)
    {
        //Change actual grid unit's buff system
        if (Buffs.Get(index).BuffId == 0)
        {
            // An already-empty slot ends the call without touching the list.
            Debug.LogError("Attempting to remove buff, but synchronized buff is already id=0 (blank). Something wrong here");
            return;
        }
        // The networked slot is cleared first. If the lookup below then finds zero or several
        // matches, the slot stays empty while the list keeps its entry.
        Buffs.Set(index, new NetworkedBuff(0));
        // Exactly one Buff object must match the slot, because slot indices are unique among live
        // buffs.
        Buff[] buff = ServerBuffList.Where(b => b.BuffIndex == index).ToArray();
        if (buff.Length != 1)
        {
            if(buff.Length > 1)
            {
                Debug.LogError("More than 1 buff with that index, not sure which to remove, ERROR");
                return;
            }
            else if(buff.Length < 1)
            {
                Debug.LogError("No buff with that index found in server-side buff list, ERROR");
                return;
            }
        }
        // Stats are recomputed only after a successful removal.
        ServerBuffList.Remove(buff[0]);

        //Give all buffs a change to change, because the list has changed
        OnBuffListChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Removes only buffs whose applier type is Secret. Other buffs are stepped over.
    /// </summary>
    public void RemoveAllBuffs()
    {
        int i = 0;
        // After a removal the index does not advance. The loop therefore expects
        // serverBuffList[i].RemoveBuff() to take that entry out of the list, which moves the next
        // entry into slot i. A removal that left the entry in place would keep the loop on the
        // same item.
        while(serverBuffList.Count > i)
        {
            if(serverBuffList[i].BuffApplierType != BuffApplierType.Secret)
            {
                i++;
                continue;
            }

            // Removal goes through the Buff itself, which presumably calls back into RemoveBuff
            // here with its own slot.
            serverBuffList[i].RemoveBuff();
        }
    }



    //Supplies the indexes in the actual buffs[64] array that the notrmal buff Id's fall into
    public int[] FindBuffPrimitive(int buffId)
    {
        // Returns every slot that holds the id, in ascending order. Stacked copies of the same
        // buff give several indices, and a missing id gives an empty array.
        List<int> buffIndex = new List<int>();
        for (int x = 0; x < Buffs.Length; x++)
        {
            if (Buffs[x].BuffId == buffId)
            {
                buffIndex.Add(x);
            }
        }
        return buffIndex.ToArray();
    }

    /// <summary>
    /// Subscribed only on the authority in Spawned, so only that peer recomputes stats.
    /// </summary>
    private void WelbevexCharacterController_OnBuffListChanged(object sender, EventArgs e)
    {
        UpdateCharacterFromBuffs();
    }

    //Local Authority locally invokes the method when they change the buffs array
    private void UpdateCharacterFromBuffs()
    {
        // The interface-typed locals route the writes through the ICharacter and
        // IStatusEffectSystem members.
        ICharacter character = this;
        IStatusEffectSystem sfSystem = this;

        // Each recompute starts from the base values and adds modifiers. For example, base damage
        // 3 with two AttackDamageBuffs of +1 and +2 gives 6. Removing a buff and recomputing
        // therefore drops its effect, and no modifier is counted twice.
        int newAttackDamage = character.BaseAttackDamage;
        int newAttackRange = character.BaseAttackRange;
        int newMovementRangeModifier = 0;
        bool snare = false;
        bool disarm = false;
        bool untargetable = false;
        bool notNegativeImmunity = false;
        bool allNegativeImmunity = false;
        bool movementBlocked = false;
        bool attackBlocked = false;
        bool specialBlocked = false;
        bool movementCountered = false;
        bool attackCountered = false;
        bool specialCountered = false;


        // The boolean effects are OR-ed together, so a single active buff of a kind is enough to
        // turn its flag on.
        foreach (Buff buff in ServerBuffList)
        {

            // Pattern cases are tried in order, and each buff matches at most one case.
            switch (buff)
            {
                case AttackDamageBuff adbBuff:
                    newAttackDamage += adbBuff.AttackDamageModifier;
                    break;
                case AttackRangeBuff arbBuff:
                    newAttackRange += arbBuff.AttackRangeModifier;
                    break;
                case SnareBuff snareBuff:
                    snare = snare || snareBuff.IsSnared;
                    break;
                case UntargetableBuff untargetableBuff:
                    untargetable = untargetable || untargetableBuff.IsUntargetable;
                    break;
                case MoveActionBlockCharacter moveActionBlockCharacter:
                    movementBlocked = movementBlocked || moveActionBlockCharacter.IsMoveActionBlockedCharacter;
                    break;
                case AttackActionBlockCharacter attackActionBlockCharacter:
                    attackBlocked = attackBlocked || attackActionBlockCharacter.IsAttackActionBlockedCharacter;
                    break;
                case SpecialActionBlockCharacter specialActionBlockCharacter:
                    specialBlocked = specialBlocked || specialActionBlockCharacter.IsSpecialActionBlockedCharacter;
                    break;
                case MovementCounterBuff movementCounterBuff:
                    movementCountered = movementCountered || movementCounterBuff.IsMovementCountered;
                    break;
                case AttackCounterBuff attackCounterBuff:
                    attackCountered = attackCountered || attackCounterBuff.IsAttackCountered;
                    break;
                case SpecialCounterBuff specialCounterBuff:
                    specialCountered = specialCountered || specialCounterBuff.IsSpecialCountered;
                    break;
                // Secret buffs change no stats here.
                case Secret secretBuff:
                    Debug.Log("Buff is a secret, continuing to next");
                    break;

                // Any other Buff subtype is logged and ignored, so a new buff type changes no
                // stats until a case is added for it here.
                default:
                    Debug.LogError("That buff is not a recognized type, major error here");
                    break;
            }
        }

        // These networked writes reach every peer through Fusion state sync.
        character.AttackDamage = newAttackDamage;
        character.AttackRange = newAttackRange;
        // The movement modifier is never raised in the loop above, so MovementRange is reset to
        // BaseMovementRange.
        character.MovementRange = character.BaseMovementRange + newMovementRangeModifier;
        // Untargetable is applied in both branches, whatever the immunity setting.
        sfSystem.Untargetable = untargetable;
        if (allNegativeImmunity)
        {
            sfSystem.AllNegativeStatusImmune = true;
            sfSystem.Snared = false;
            sfSystem.Disarmed = false;
        }
        else
        {
            // A snare takes effect only while notNegativeImmunity is false.
            sfSystem.Snared = !notNegativeImmunity && snare;
            sfSystem.Disarmed = disarm;
            //Change blocked chars per specific character type
            character.MovementBlockedCharacter = movementBlocked;
            character.AttackBlockedCharacter = attackBlocked;
            character.SpecialBlockedCharacter = specialBlocked;
            sfSystem.MovementCountered = movementCountered;
            sfSystem.AttackCountered = attackCountered;
            sfSystem.SpecialCountered = specialCountered;


            // Sent only from this branch, after the block and counter flags have been written.
            RPC_UpdateCharacterInterface();
        }
    }

    /// <summary>
    /// Only the authority applies damage. Other peers see the new health through sync.
    /// </summary>
    public void Damage(int DamageTaken)
    {
        if(!HasStateAuthority)
        {
            return;
        }
        // Health is not clamped at zero. For example, 3 health taking 5 damage leaves -2, which
        // GetCurrentHealth reports as 0.
        CurrentHealth -= DamageTaken;
        OnHealthChange?.Invoke(this, new HealthEventArgs());
        // Death is recorded here, but the animation and final despawn happen later, in
        // UpdateUI_OnAnimationResolve or FinalHurtAnimation.
        if(CurrentHealth <= 0) //1v1 this character will destroy the object, but if we have respawning effects we may just simulate a death by setting some factions to be untargetable
        {
            // The piece leaves the grid right away. Its network object stays alive until
            // CharacterDestroy.
            MainGameplayController.Instance.DespawnCharacterFromGrid(GetGridPosition());
            DeathEventArgs deathEventArgs = new DeathEventArgs();
            deathEventArgs.CharacterReference = this;
            deathEventArgs.Owner = Object.InputAuthority;
            OnHealthDeath?.Invoke(this, deathEventArgs);
            // Further Damage calls while health is at or below zero run this block again.
            deathStatus = DeathStatus.Dead;
        }
    }


    //Call when factions and characters die
    private void CharacterDestroy()
    {
        //The order here is important
        MainGameplayController.Instance.OnAnimationsResolvePrimitiveEvent -= UpdateUI_OnAnimationResolve;
        // Unsubscribing before the despawn removes the handler while the object is still live, so
        // the resolve event does not call into a despawned object.
        MainGameplayController.Instance.DespawnCharacterFinal(Object);
    }




    /// <summary>
    /// Floors at 0 because Damage lets health go negative.
    /// </summary>
    public float GetCurrentHealth()
    {
        return Mathf.Max(0, CurrentHealth);
    }

    /// <summary>
    /// Not clamped. For example, 15 of 20 gives 0.75, and -2 of 20 gives -0.1.
    /// </summary>
    public float GetHealthNormalized()
    {
        return (float)CurrentHealth / CurrentMaxHealth;
    }

    /// <summary>
    /// Authority only. The result is capped at CurrentMaxHealth.
    /// </summary>
    public void Heal(int HealAmount)
    {
        if (!HasStateAuthority)
        {
            return;
        }
        // For example, 18 health healed by 5 gives 23, which is capped to 20 when CurrentMaxHealth
        // is 20.
        CurrentHealth += HealAmount;
        if (CurrentHealth > CurrentMaxHealth)
        {
            CurrentHealth = CurrentMaxHealth;
        }
        OnHealthChange?.Invoke(this, new HealthEventArgs());
    }

    //ANIMATOR WORK
    private void SetupAnimations()
    {
        // The generic names must match the clip names in the base animator controller, because the
        // override list looks clips up by the original clip's name.
        defaultClipMap["Idle Generic"] = defaultClipRefs[0];
        defaultClipMap["Move Generic"] = defaultClipRefs[1];
        defaultClipMap["Attack Generic"] = defaultClipRefs[2];
        defaultClipMap["Special Generic"] = defaultClipRefs[3];
        defaultClipMap["Hurt Generic"] = defaultClipRefs[4];
        defaultClipMap["Death Generic"] = defaultClipRefs[5];
        defaultClipMap["Entry Generic"] = defaultClipRefs[6];

        //Add defaults
        foreach (var d in defaultClipMap)
        {
            // clipInformation starts as a copy of the defaults, so any clip that no bundle
            // overrides keeps its default length.
            clipInformation[d.Key] = d.Value;
        }

        // An empty bundle name means there are no overrides, and the animator keeps its original
        // controller.
        CardModel card = CardModel.GetCardData(CharacterId);
        if (card.AnimationAssetBundle == "")
        {
            Debug.Log("No animation asset bunble override provided, not setting up custom animations");
            return;
        }


        // The bundle file is read from StreamingAssets under the name stored on the card data.
        AssetBundle bundle = AssetBundle.LoadFromFile(Application.streamingAssetsPath + Path.DirectorySeparatorChar + card.AnimationAssetBundle);
        AnimationClip[] animations = bundle.LoadAllAssets<AnimationClip>(); //IT WAS BECAUSE THE ANIMATION ASSET BUNDLE NEEDS TO BE UNLOADED
        // Unload(false) frees the bundle but keeps the clips already loaded from it, so the
        // animations array remains usable.
        bundle.Unload(false);
        Debug.Log("LOADED ANIMATIONS COUNT: " + animations.Count().ToString());
        // The override controller wraps the current runtime controller. It replaces clips by name
        // and leaves the state machine unchanged.
        AnimatorOverrideController overrideController = new AnimatorOverrideController(welbevexAnimator.runtimeAnimatorController);
        // Capacity is set to the controller's override count, and GetOverrides fills the list with
        // one pair per original clip.
        var overrideList = new AnimationClipOverrides(overrideController.overridesCount);
        overrideController.GetOverrides(overrideList);

        // The defaults are written first, so any state that no bundle clip overrides plays the
        // prefab's default clip.
        foreach (KeyValuePair<string, AnimationClip> d in defaultClipMap)
        {
            overrideList[d.Key] = d.Value;
        }

        //Identification tag to generic reference by name
        foreach (AnimationClip overrideAnimations in animations)
        {
            // A clip is routed by the first three characters of its name. For example, a clip
            // named "ATK_Slash" replaces "Attack Generic". Only move, attack, special and idle can
            // come from a bundle, so hurt, death and entry always use the defaults.
            string key = overrideAnimations.name.Substring(0, 3) switch
            {
                "MOV" => "Move Generic",
                "ATK" => "Attack Generic",
                "SPC" => "Special Generic",
                "IDL" => "Idle Generic",
                _ => ""
            };
            //Bad error because anything not 3 digits would be bad
            if (key == "")
            {
                Debug.LogError("Key not valid, Error");
                continue;
            }
            // Updating both maps keeps the timing lengths in line with the clip that actually
            // plays.
            clipInformation[key] = overrideAnimations;
            overrideList[key] = overrideAnimations;
        }
        // The overrides take effect only after they are applied and the controller is assigned to
        // the animator.
        overrideController.ApplyOverrides(overrideList);
        welbevexAnimator.runtimeAnimatorController = overrideController;
    }

    /// <summary>
    /// Sets a networked flag. Every peer's Render turns it into the Move bool and a root-motion
    /// switch.
    /// </summary>
    public void WalkingAnimation(bool status)
    {
        Walking = status;
    }


    /// <summary>
    /// Returns the clip length so the caller can wait for the attack to finish. The counter bump is
    /// what makes every peer play it.
    /// </summary>
    public float AttackAnimation()
    {
        float attackTime = clipInformation["Attack Generic"].length;
        // Only the state authority's write to a networked property is kept.
        AttackCount += 1;
        return attackTime;
    }

    public float SpecialAnimation()
    {
        float specialTime = clipInformation["Special Generic"].length;
        SpecialCount += 1;
        return specialTime;
    }

    /// <summary>
    /// Has no clip length to return, unlike attack, special and entry.
    /// </summary>
    public void HurtAnimation()
    {
        HurtCount += 1;
    }

    /// <summary>
    /// Called at the end of a hit sequence. A dead piece plays its death clip, and a living one
    /// plays a hurt reaction.
    /// </summary>
    public void FinalHurtAnimation()
    {
        RPC_UpdateCharacterInterface();
        // This path sets Death and queues the death clip without checking whether
        // UpdateUI_OnAnimationResolve already did.
        switch (deathStatus)
        {
            case DeathStatus.Dead:
                Death = true;
                MainGameplayController.Instance.EnqueueConcurrentAnimation(DeathAnimation(clipInformation["Death Generic"].length));
                break;
            case DeathStatus.None:
                HurtAnimation();
                break;
        }
    }


    /// <summary>
    /// Needs "Entry Generic" in clipInformation. It always comes from the defaults, because bundle
    /// clips never replace it.
    /// </summary>
    public float EntryAnimation()
    {
        float entryTime = clipInformation["Entry Generic"].length;
        EntryCount += 1;
        return entryTime;
    }

    /// <summary>
    /// Only raises the counter. There is no clip length to return, since clipInformation has no
    /// encore entry.
    /// </summary>
    public void EncoreAnimation()
    {
        EncoreCount += 1;
    }

    /// <summary>
    /// Render calls this every frame, so a value set here lasts only until the next Render.
    /// </summary>
    public void SetRootMotion(bool status)
    {
        welbevexAnimator.applyRootMotion = status;
    }

    public void DeathFinish_AnimationTrigger()
    {
    }

    /// <summary>
    /// Despawns the piece only after the death clip has had time to play.
    /// </summary>
    private IEnumerator DeathAnimation(float deathTime)
    {
        yield return new WaitForSeconds(deathTime);
        CharacterDestroy();
        yield break;
    }
    /// <summary>
    /// Waits the given time and then ends without destroying anything.
    /// </summary>
    private IEnumerator DeathAnimationFake(float deathTime)
    {
        yield return new WaitForSeconds(deathTime);
        yield break;
    }

    //Possibility that authority could change since game begins
    public void AttackHit_AnimationTrigger()
    {
        // These animation-event handlers may run on every peer. Only the state authority forwards
        // them, so the hit logic runs once.
        if (!HasStateAuthority)
        {
            return;
        }
        // The ATTACK key must exist in Actions, because this indexer has no fallback. An entry
        // that is not an IAttackAction makes the call do nothing.
        if (Actions[ActionKeys.ATTACK][0] is not IAttackAction attack)
        {
            return;
        }
        attack.AttackHit_AnimationTrigger();
    }
    public void AttackHitFinal_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (Actions[ActionKeys.ATTACK][0] is not IAttackAction attack)
        {
            return;
        }
        attack.AttackHitFinal_AnimationTrigger();
    }
    public void AttackFinish_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (Actions[ActionKeys.ATTACK][0] is not IAttackAction attack)
        {
            return;
        }
        attack.AttackFinish_AnimationTrigger();
    }


    public void SpecialHit_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (Actions[ActionKeys.SPECIAL][0] is not ISpecialAction special)
        {
            return;
        }
        special.SpecialHit_AnimationTrigger();
    }
    public void SpecialHitFinal_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (Actions[ActionKeys.SPECIAL][0] is not ISpecialAction special)
        {
            return;
        }
        special.SpecialHitFinal_AnimationTrigger();
    }
    public void SpecialFinish_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (Actions[ActionKeys.SPECIAL][0] is not ISpecialAction special)
        {
            return;
        }
        special.SpecialFinish_AnimationTrigger();
    }

    /// <summary>
    /// The entry handlers follow the same pattern as the attack ones, but check for a null
    /// entryAction instead of an Actions entry.
    /// </summary>
    public void EntryHit_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        // entryAction stays null when Spawned found no entry type, so these handlers do nothing
        // for that piece.
        if (entryAction == null)
        {
            return;
        }
        entryAction.EntryHit_AnimationTrigger();
    }

    public void EntryHitFinal_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (entryAction == null)
        {
            return;
        }
        entryAction.EntryHitFinal_AnimationTrigger();
    }

    public void EntryFinish_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (entryAction == null)
        {
            return;
        }
        entryAction.EntryFinish_AnimationTrigger();
    }

    public void EncoreHit_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (encoreAction == null)
        {
            return;
        }
        encoreAction.EncoreHit_AnimationTrigger();
    }

    public void EncoreHitFinal_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (encoreAction == null)
        {
            return;
        }
        encoreAction.EncoreHitFinal_AnimationTrigger();
    }

    public void EncoreFinish_AnimationTrigger()
    {
        if (!HasStateAuthority)
        {
            return;
        }
        if (encoreAction == null)
        {
            return;
        }
        encoreAction.EncoreFinish_AnimationTrigger();
    }

    /// <summary>
    /// Teleporting sets the rotation directly, without the NetworkTransform's interpolation toward
    /// it.
    /// </summary>
    public void RotateCharacter(Quaternion direction)
    {
        welbevexNetworkTransform.TeleportToRotation(direction);
    }

    /// <summary>
    /// Like RotateCharacter, this jumps straight to the position. Smooth travel between tiles
    /// depends on how often the caller calls it.
    /// </summary>
    public void MoveCharacter(Vector3 position)
    {
        //Who cares if a lerp happens, we are now authority, they will get there quick!
        welbevexNetworkTransform.TeleportToPosition(position);
    }

    //Lets animator override clips be looked up and replaced by the original clip name
    public class AnimationClipOverrides : List<KeyValuePair<AnimationClip, AnimationClip>>
    {
        /// <summary>
        /// The capacity passed in is only a size hint for the list.
        /// </summary>
        public AnimationClipOverrides(int capacity) : base(capacity)
        {
        }

        /// <summary>
        /// Matches on the name of the original clip, the pair's Key, and not on the override clip.
        /// </summary>
        public AnimationClip this[string name]
        {
            get
            {
                // A missing name returns the default pair, so the getter gives null.
                return Find(x => x.Key.name.Equals(name)).Value;
            }
            set
            {
                // An unknown name is ignored without error. A pair keeps its original clip as Key
                // and only its override Value is replaced.
                int index = FindIndex(x => x.Key.name.Equals(name));
                if (index != -1)
                {
                    base[index] = new KeyValuePair<AnimationClip, AnimationClip>(base[index].Key, value);
                }
            }
        }
    }
}
