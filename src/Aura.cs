using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Buffs allies of the same faction within auraRange of the owner. Each ally holds at most one buff
/// from this aura, tracked in characterBuffMap, and the buff is removed when the owner or the ally
/// moves out of range.
/// </summary>
public class Aura
{
    public string AuraName { get; private set; }
    public int AuraId { get; private set; }

    private readonly int auraRange;
    private readonly int auraBuffId;
    private readonly ICharacter auraOwner;

    private readonly Dictionary<ICharacter, Buff> characterBuffMap;

    public Aura(string auraName, int auraId, ICharacter auraOwner, int auraRange, int auraBuffId)
    {
        this.AuraName = auraName;
        this.AuraId = auraId;
        this.characterBuffMap = new Dictionary<ICharacter, Buff>();
        this.auraOwner = auraOwner;
        this.auraRange = auraRange;
        this.auraBuffId = auraBuffId;

        // The aura subscribes to every character move until its owner dies.
        PathfindingController.Instance.OnCharacterMoveResolve += UpdateAura_OnCharacterMoveResolve;
        if (auraOwner is IHealthSystem ownerHealth)
            ownerHealth.OnHealthDeath += (o, e) => PathfindingController.Instance.OnCharacterMoveResolve -= UpdateAura_OnCharacterMoveResolve;

        ApplyBuffToAdjacentAllies();

        //unit move end subscribe
        var moveAction = auraOwner.GetAction(ActionKeys.MOVEMENT) as IMovementAction;

        if (moveAction != null)
        {
            moveAction.OnMovementActionEnd += UpdateAura_OnAuraOwnerMoveResolve;
        }

    }

    private void ApplyBuffToAdjacentAllies()
    {
        //Check if the owner is mob or friendly
        if ((auraOwner as IFactionSystem) == null)
            return;


        //find all allies in range
        var positionsAroundAuraCaster = PathfindingController.Instance.FindAllCharactersPrimitive(auraOwner.GetGridPosition(), auraRange);
        var foundFusionCharacterReferences = PathfindingController.Instance.GetAllCharacterReferenceOnGridPositionsPrimitive(positionsAroundAuraCaster.ToArray())
            .Select(uref => uref.CharacterReference).ToArray();

        foreach (ICharacter character in foundFusionCharacterReferences)
        {
            // The owner should never be found in its own range search. If it is, the loop stops
            // and the rest of the characters are not buffed.
            if (character == auraOwner)
            {
                Debug.LogError("When searching for adjacent allies, unit found itself (aura), massive error");
                break;
            }

            //is the character on the same faction
            if (character as IFactionSystem == null)
                continue;
            if (!((character as IFactionSystem).Faction == (auraOwner as IFactionSystem).Faction))
                continue;

            //does the character even have a buff system
            if (character as IBuffSystem == null)
                continue;


            //skip the unit if it is already buffed, there is no duplication
            if (characterBuffMap.ContainsKey(character))
                continue;

            //apply buff
            var buffInstance = (character as IBuffSystem).ApplyBuff(auraBuffId);
            characterBuffMap[character] = buffInstance;
        }

    }

    private void CheckIfBuffedUnitsTooFar()
    {
        List<ICharacter> listToRemove = new List<ICharacter>();

        //check if buffed units are still in range after aura owner moves
        foreach (var kvp in characterBuffMap)
        {
            var buffedCharacter = kvp.Key;

            var buffedCharacterCurrentPosition = buffedCharacter.GetGridPosition();
            var currentSourceOwnerPosition = auraOwner.GetGridPosition();

            var distanceBetween = GridPosition.Distance(currentSourceOwnerPosition, buffedCharacterCurrentPosition);

            // Range is compared with GridPosition.Distance. A character exactly at auraRange keeps
            // the buff.
            if (distanceBetween > auraRange)
            {
                Debug.Log("Too far, removing buff from unit and reference in aura");
                characterBuffMap[buffedCharacter].RemoveBuff();

                //removing from listhere bc you can't edit during iteration
                listToRemove.Add(buffedCharacter);
            }

        }

        // Entries are removed after the loop, because changing a Dictionary while iterating over
        // it throws.
        foreach (var character in listToRemove)
        {
            //This should remove the buff reference on the unit
            characterBuffMap.Remove(character);
        }
    }

    //when the owner unit owner recieves the corresponding move ended event
    public void UpdateAura_OnAuraOwnerMoveResolve(object o, MovementEventArgs args)
    {
        // New allies are added first and then far ones are dropped. A character just added is
        // already in range, so it is never removed in the same pass.
        ApplyBuffToAdjacentAllies();
        CheckIfBuffedUnitsTooFar();
    }


    public void UpdateAura_OnCharacterMoveResolve(object o, PathfindingCharacterMoveEventArgs moveEventArgs)
    {
        Debug.Log("Checking aura validity on recently moved unit");
        var characterMoving = moveEventArgs.Character;

        //if ally moved is owner, do nothing
        if (characterMoving == auraOwner)
        {
            Debug.Log("Detected Self Movement, not applying aura");
            return;
        }

        //if ally moved is not buff system, do nothing
        if (characterMoving as IBuffSystem == null)
        {
            Debug.Log("Unit moved but has no buff system");
            return;
        }

        GridPosition auraOwnerPosition = auraOwner.GetGridPosition();
        // Distance uses the move's target position, not the current one, since this event may fire
        // before the character's position is updated.
        GridPosition targetPosition = moveEventArgs.TargetPosition;
        float distance = GridPosition.Distance(auraOwnerPosition, targetPosition);


        //if ally is in the buff buff
        if (characterBuffMap.ContainsKey(characterMoving))
        {
            Debug.Log("Unit is already buffed by this aura applier");

            if (distance > this.auraRange)
            {
                Debug.Log("Too far, removing buff from unit and reference in aura");
                characterBuffMap[characterMoving].RemoveBuff();
                characterBuffMap.Remove(characterMoving);
            }


        }
        // if ally is in the range and does not have the buff
        else
        {
            Debug.Log($"unit is not already buffed, attempting to apply buff, range: {GridPosition.Distance(auraOwnerPosition, targetPosition)}");
            if (distance > this.auraRange || characterMoving as IFactionSystem == null || auraOwner as IFactionSystem == null
                || (characterMoving as IFactionSystem).Faction != (auraOwner as IFactionSystem).Faction)
            {

            }
            else
            {
                Debug.Log($"Entered range, applying buff");
                //apply buff
                var buffInstance = (characterMoving as IBuffSystem).ApplyBuff(auraBuffId);
                characterBuffMap[characterMoving] = buffInstance;
            }
        }

    }


    /// <summary>
    /// Creates an aura from its id. An unknown id logs an error and returns null, so callers must
    /// handle null.
    /// </summary>
    public static Aura InstantiateAura(int auraId, ICharacter auraOwner)
    {
        switch (auraId)
        {
            case 1:
                // Range 1 means only characters within distance 1 of the owner are buffed.
                return new Aura("Mukbang Untargetable Aura", auraId, auraOwner, 1, 1001);
        }

        Debug.LogError("Aura ID not recognized, attempting to initialize aura failed");

        return null;
    }
}
