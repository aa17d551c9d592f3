/*
 * Heals one chosen character that shares the player's faction or has no faction system by
 * DIMSUM_HEAL. It then queues an animation that spawns a proxy over the target and plays the
 * target's hurt animation at the midpoint. The heal lands in Invoke at once; the coroutine only
 * shows it when the queue reaches it. Invoke reads targetPositions[0] unchecked, relying on
 * ValidateAction having passed, and Setup must run first to supply the faction used by both
 * selection methods.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_DimSum : ICardAction
{
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 10002;

    private static readonly int card_cost = 1;

    public static readonly int DIMSUM_HEAL = 3;
    public int CardId => card_id;

    public int StaminaCost => card_cost;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 1;

    public int MandatorySelectionCount => 1;

    public string ActionName => "PlayCard_DimSum";
    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> validFriendlyPositions = new List<GridPosition>();
        List<GridPosition> charactersPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach (GridPosition charactersPositionOfVitality in charactersPositions)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(charactersPositionOfVitality);
            // A character without a faction system is listed, as ValidateAction lets it be healed.
            if (unitReferences.FactionSystemReference == null || this.playerController.Faction == unitReferences.FactionSystemReference.Faction)
            {
                validFriendlyPositions.Add(charactersPositionOfVitality);
            }
        }
        
        return validFriendlyPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        // Only too many targets are refused. For example, 2 > 1 fails, while a single position
        // continues to the bounds test.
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
        
        // The cell must hold a character, not just any occupant, before its references are
        // fetched.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

        // A target without a faction system passes with a log line; a target with a faction must
        // match the player's.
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
            Debug.Log("Unit has no faction (or at least, no faction system), healing indiscriminately");
        }

        return true;
    }
    
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // A target without a health system is not healed, but its animation is still queued below.
        if (unitReferences.HealthSystemReference != null)
        {
            unitReferences.HealthSystemReference.Heal(DIMSUM_HEAL);
        }

        MainGameplayController.Instance.EnqueueSequentialAnimation(Dimsum(targetPositions[0], unitReferences));
    }

    private IEnumerator Dimsum(GridPosition position, PathfindingController.UnitReferences unitReferences)
    {
        // The card's data supplies the asset bundle for the proxy.
        CardModel cardModel = CardModel.GetCardData(card_id);
        
        // The proxy spawns with zero rotation. Its DimSum_ActionController gives the total
        // duration, so the prefab must carry that component.
        GameObject dimsumProxyPrefab = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(border:GridMakerConstants.cellSize), Quaternion.Euler(0, 0, 0), cardModel.AnimationAssetBundle);
        float animDuration = dimsumProxyPrefab.GetComponent<DimSum_ActionController>().GetActionDuration();

        // The duration is split in two around the hurt animation. For example, 1.2 s gives 0.6 s
        // before it and 0.6 s after.
        yield return new WaitForSeconds(animDuration/2);

        // This is guarded, so a target without a character controller still runs both waits.
        if (unitReferences.WelbevexCharacterController != null)
        {
            unitReferences.WelbevexCharacterController.FinalHurtAnimation();   
        }
        
        yield return new WaitForSeconds(animDuration/2);
    }
}
