/*
 * Heals one chosen character that shares the player's faction or has no faction system by
 * DURIAN_HEAL. It then queues an animation that spawns a proxy from durianActionPrefabPath over
 * that character and plays its hurt animation at the midpoint. GetValidPositionsPrimitive and
 * ValidateAction apply the same faction rule to offered and submitted targets. Invoke applies the
 * heal at once and uses targetPositions[0] unchecked, so ValidateAction must have returned true
 * first. Setup must precede these calls, because they read playerController.Faction.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_Durian : ICardAction
{
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 10004;

    private static readonly int card_cost = 1;

    /// <summary>
    /// A full path under the streaming assets folder, built once when the class loads; the
    /// coroutine passes it to the proxy spawner.
    /// </summary>
    private static readonly string durianActionPrefabPath = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/durian");
    
    /// <summary>
    /// The heal given to the single target, passed as Heal(5) to its health system.
    /// </summary>
    public static readonly int DURIAN_HEAL = 5;
    public int CardId => card_id;

    public int StaminaCost => card_cost;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 1;

    public int MandatorySelectionCount => 1;

    public string ActionName => "PlayCard_Durian";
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
        // With SelectionCount 1, only a Length of 2 or more is refused here.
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
        
        // The cell must be occupied by a character before its references are read below.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

        // A target with no faction system passes with a log line; a target with a faction must
        // share the player's.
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
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // A target with no health system is left unhealed, yet its animation is still queued.
        if (unitReferences.HealthSystemReference != null)
        {
            unitReferences.HealthSystemReference.Heal(DURIAN_HEAL);
        }

        MainGameplayController.Instance.EnqueueSequentialAnimation(Durian(targetPositions[0], unitReferences));
    }

    private IEnumerator Durian(GridPosition position, PathfindingController.UnitReferences unitReferences)
    {
        // This proxy loads from the streaming assets path rather than from the card's data. It
        // must carry a DimSum_ActionController for the duration read below.
        GameObject durianProxyPrefab = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(border:GridMakerConstants.cellSize), Quaternion.Euler(0, 0, 0), durianActionPrefabPath);
        float animDuration = durianProxyPrefab.GetComponent<DimSum_ActionController>().GetActionDuration();

        // Half of the proxy's duration is used for both waits. For example, 2 s gives 1 s, then
        // the hurt animation, then 1 s more.
        float halfAnimDuration = animDuration/2;

        yield return new WaitForSeconds(halfAnimDuration);

        // Skipped for a target without a character controller; the waits still run, so the
        // coroutine keeps its full length.
        if (unitReferences.WelbevexCharacterController != null)
        {
            unitReferences.WelbevexCharacterController.FinalHurtAnimation();   
        }
        
        yield return new WaitForSeconds(halfAnimDuration);
    }
}
