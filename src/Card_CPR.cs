/*
 * Lets a player pick one character that shares their faction or has no faction system, and checks
 * that pick. It then applies buff 2005 to that character, registers the buff for the character's
 * HealthDeath listener type, and queues a two-second toast as its animation. Invoke reads the
 * target without any checks, so ValidateAction must have returned true first. Setup must run
 * before the selection and validation methods, because both read playerController.Faction.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_CPR : ICardAction
{
    /// <summary>
    /// Set by Setup; it holds the faction that every allied check compares against.
    /// </summary>
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 10011;

    private static readonly int card_cost = 2;

    private static readonly string cprActionPrefabPath = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/cpr");
    public int CardId => card_id;

    public int StaminaCost => card_cost;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 1;

    public int MandatorySelectionCount => 1;

    public string ActionName => "PlayCard_CPR";
    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        // This lists every allied character, alive or not; nothing here checks
        // health.
        List<GridPosition> validFriendlyPositions = new List<GridPosition>();
        List<GridPosition> charactersPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach (GridPosition charactersPositionOfVitality in charactersPositions)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(charactersPositionOfVitality);
            // A null faction system counts as a match, so characters with no faction system are
            // listed alongside allies.
            if (unitReferences.FactionSystemReference == null || this.playerController.Faction == unitReferences.FactionSystemReference.Faction)
            {
                validFriendlyPositions.Add(charactersPositionOfVitality);
            }
        }
        return validFriendlyPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        // Only too many targets are refused here. With SelectionCount 1, two positions give 2 > 1
        // and return false, while a single position goes on to the bounds check.
        if (targetPositions.Length > this.SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }
        
        // The occupant type is checked before references are fetched, so the faction test below
        // reads a cell known to hold a character.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

        // A target without a faction system is accepted with only a log line. A target with a
        // faction must match the player's faction.
        if (unitReferences.FactionSystemReference != null)
        {
            if (unitReferences.FactionSystemReference.Faction != this.playerController.Faction)
            {
                Debug.LogError("Attempting to dimsum a non-allied");
                return false;
            }
        }
        else
        {
            Debug.Log("Unit has no faction (or at least, no faction system), damaging indiscriminately");
        }

        return true;
    }
    
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // BuffSystemReference is used without a null test, so the target must carry a buff system.
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // update character on targetPosition's Container with buff
        Buff buff = unitReferences.BuffSystemReference.ApplyBuff(2005);
        // Registers the new buff on the target's character reference under the HealthDeath
        // listener type.
        buff.AddListener_OnCharacter(unitReferences.CharacterReference, BuffListenerType.HealthDeath);
        
        // The buff is applied at once above; only the visual part goes to the main controller's
        // sequential animation queue.
        MainGameplayController.Instance.EnqueueSequentialAnimation(CPR(targetPositions[0], unitReferences));
    }

    private IEnumerator CPR(GridPosition position, PathfindingController.UnitReferences unitReferences)
    {
        // Relays a toast that lasts 2 seconds, then waits the same 2 seconds, so the coroutine
        // runs as long as the toast.
        MainGameplayController.Instance.RPC_InformationToastRelay("CPR ANIMATION PLAYING", 2f);

        yield return new WaitForSeconds(2f);
    }
}
