using System.Collections.Generic;
using Fusion;
using UnityEngine;

/// <summary>
/// Server-side object of one buff. BuffIndex is the slot the owner gave it in its networked Buffs
/// array, and the owner's UpdateXFromBuffs reads the subclass's members by pattern match.
/// </summary>
public abstract class Buff
{
    public int BuffId { get; private set; }
    public int BuffIndex { get; private set; }
    public BuffApplierType BuffApplierType { get; protected set; } = BuffApplierType.ALL;

    protected IBuffSystem Owner { get; private set; }

    private readonly List<PlayerRef> listenedPlayers = new List<PlayerRef>();
    // Players whose turn was running when the listener was added. That turn's end is skipped, so
    // the buff lasts through the end of the player's next turn.
    private readonly List<PlayerRef> turnsInProgress = new List<PlayerRef>();
    private readonly List<IHealthSystem> listenedCharacters = new List<IHealthSystem>();
    private bool listeningToGame;
    private bool removed;

    /// <summary>
    /// Creates the buff object for an id. An unknown id logs an error and returns null.
    /// </summary>
    public static Buff InstantiateBuff(IBuffSystem owner, int id, int index)
    {
        Buff buff = id switch
        {
            1 or 2 or 3 or 100000 or 100002 => new AttackDamageBuff(),
            2009 or 100001 => new AttackRangeBuff(),
            1001 => new UntargetableBuff(),
            2001 => new SnareBuff(),
            2002 => new MoveActionBlockCharacter(),
            2003 => new AttackActionBlockCharacter(),
            2004 => new SpecialActionBlockCharacter(),
            2005 => new CPR(),
            2006 => new MovementCounterBuff(),
            2007 => new AttackCounterBuff(),
            2008 => new SpecialCounterBuff(),
            3001 => new MoveActionBlockPlayer(),
            3002 => new AttackActionBlockPlayer(),
            3003 => new SpecialActionBlockPlayer(),
            3004 => new PlayerActionBlockPlayer(),
            3005 => new PlayerActionCounterBuff(),
            3006 => new ReplenishStaminaModifierBuff(),
            _ => null
        };

        if (buff == null)
        {
            Debug.LogError($"Buff ID {id} not recognized, attempting to initialize buff failed");
            return null;
        }

        buff.Owner = owner;
        buff.BuffId = id;
        buff.BuffIndex = index;
        buff.Initialize();

        // Timed buffs end at the end of their holder owner's next turn.
        if (id is >= 1 and <= 3 or >= 2001 and <= 2004 or >= 2006 and <= 2009 or >= 3001 and <= 3004)
        {
            buff.AddListener_OnGame(((NetworkBehaviour)owner).Object.InputAuthority, BuffListenerType.TurnEndResolve);
        }

        return buff;
    }

    protected virtual void Initialize() { }

    /// <summary>
    /// Takes the buff off its owner and drops its listeners. A second call does nothing.
    /// </summary>
    public void RemoveBuff()
    {
        if (removed)
        {
            return;
        }
        removed = true;
        DropListeners();
        Owner.RemoveBuff(BuffIndex);
    }

    /// <summary>
    /// Listens to the turn ends of that player (TurnEndResolve only). By default the buff is removed
    /// at the end of that player's next turn. Adding the same player again does nothing.
    /// </summary>
    public void AddListener_OnGame(PlayerRef player, BuffListenerType type)
    {
        if (type != BuffListenerType.TurnEndResolve || MainGameplayController.Instance == null)
        {
            Debug.LogError($"Buff {BuffId} cannot listen to {type} on the game");
            return;
        }
        if (removed || listenedPlayers.Contains(player))
        {
            return;
        }

        listenedPlayers.Add(player);
        if (MainGameplayController.Instance.CurrentPlayerTurn == player)
        {
            turnsInProgress.Add(player);
        }
        if (!listeningToGame)
        {
            MainGameplayController.Instance.OnTurnEndResolve += Game_OnTurnEndResolve;
            listeningToGame = true;
        }
    }

    /// <summary>
    /// Listens to that character's health events (HealthDeath only). By default the buff is removed
    /// when the character dies.
    /// </summary>
    public void AddListener_OnCharacter(ICharacter character, BuffListenerType type)
    {
        if (type != BuffListenerType.HealthDeath || character is not IHealthSystem health)
        {
            Debug.LogError($"Buff {BuffId} cannot listen to {type} on this character");
            return;
        }
        if (removed || listenedCharacters.Contains(health))
        {
            return;
        }

        listenedCharacters.Add(health);
        health.OnHealthDeath += Character_OnHealthDeath;
    }

    protected virtual void DropListeners()
    {
        if (listeningToGame && MainGameplayController.Instance != null)
        {
            MainGameplayController.Instance.OnTurnEndResolve -= Game_OnTurnEndResolve;
        }
        listeningToGame = false;
        listenedPlayers.Clear();

        foreach (var health in listenedCharacters)
        {
            health.OnHealthDeath -= Character_OnHealthDeath;
        }
        listenedCharacters.Clear();
    }

    private void Game_OnTurnEndResolve(object sender, TurnChangeEventArgs e)
    {
        if (removed || !listenedPlayers.Contains(e.OldPlayer))
        {
            return;
        }

        // A despawned owner has no slots left to free.
        if (Owner is UnityEngine.Object ownerObject && ownerObject == null)
        {
            removed = true;
            DropListeners();
            return;
        }

        OnTurnEndResolve(e.OldPlayer);
    }

    private void Character_OnHealthDeath(object sender, DeathEventArgs e)
    {
        if (removed)
        {
            return;
        }
        OnHealthDeath(e);
    }

    /// <summary>
    /// Called at the end of a listened player's turn.
    /// </summary>
    protected virtual void OnTurnEndResolve(PlayerRef player)
    {
        if (IsClassBuff)
        {
            int bonus = ClassBonus();
            if (bonus != ClassModifier)
            {
                ClassModifier = bonus;
                RefreshOwner();
            }
            return;
        }
        if (turnsInProgress.Remove(player))
        {
            return;
        }
        RemoveBuff();
    }

    /// <summary>
    /// Called when a listened character dies.
    /// </summary>
    protected virtual void OnHealthDeath(DeathEventArgs e)
    {
        RemoveBuff();
    }

    #region Class buffs
    /// <summary>
    /// Class buffs (ids 100000, 100001, 100002) give +1 when at least 2, 3 or 4 allied characters,
    /// the holder included, share the holder's ClassName. 0 for other ids.
    /// </summary>
    protected int ClassAlliesNeeded => BuffId switch
    {
        100000 => 2,
        100001 => 3,
        100002 => 4,
        _ => 0
    };

    protected bool IsClassBuff => ClassAlliesNeeded > 0;

    /// <summary>
    /// A class buff's current bonus: 0 until its owner's first turn end finds enough allies.
    /// </summary>
    protected int ClassModifier { get; private set; }

    protected int ClassBonus()
    {
        if (Owner is not ICharacter self || Owner is not IFactionSystem faction)
        {
            return 0;
        }
        string className = self.ClassName.Value;
        if (string.IsNullOrEmpty(className))
        {
            return 0;
        }

        int allies = 1;
        foreach (GridPosition position in PathfindingController.Instance.FindAllCharactersPrimitive())
        {
            var unit = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);
            if (unit.CharacterReference == null || unit.CharacterReference == self || unit.FactionSystemReference == null)
            {
                continue;
            }
            if (unit.FactionSystemReference.Faction == faction.Faction && unit.CharacterReference.ClassName.Value == className)
            {
                allies++;
            }
        }

        return allies >= ClassAlliesNeeded ? 1 : 0;
    }

    /// <summary>
    /// Makes the owner rebuild its stats after a modifier changed. Only ApplyBuff and RemoveBuff
    /// raise the owner's change event, so a blank copy of this buff is applied and removed again.
    /// </summary>
    protected void RefreshOwner()
    {
        Buff copy = Owner.ApplyBuff(BuffId);
        copy?.RemoveBuff();
    }
    #endregion
}
