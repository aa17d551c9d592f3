/*
 * Deals ZAP_DAMAGE to one non-allied character and plays a spotlight effect over it. Characters
 * without a faction system also count as targets. Invoke applies the damage at once, then queues a
 * coroutine that spawns a local, unsynced spotlight prefab above the cell. The coroutine waits
 * half the prefab's action duration, plays the target's hurt animation, then waits the other half.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Fusion;
using UnityEngine;

public class Card_Spotlight : ICardAction
{
    private static readonly int card_id = 10000;
    private static readonly int card_cost = 1;
    private FusionGameplayPlayerController playerController;
    public int CardId => card_id;
    /// <summary>
    /// Location of the spotlight prefab under the streaming assets folder, passed to
    /// SpawnUnsycProxyPrefab.
    /// </summary>
    private static readonly string spotlightActionPrefabPath = Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/spotlight");
    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Enemy;
    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    /// <summary>
    /// Health removed from the target by each play of the card.
    /// </summary>
    public static readonly int ZAP_DAMAGE = 2;
    public string ActionName => "PlayCard_Spotlight";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> validPositionsList = new List<GridPosition>();

        List<GridPosition> charactersList = PathfindingController.Instance.FindAllCharactersPrimitive();

        foreach (GridPosition position in charactersList)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position);

            // A unit is skipped only when it has a faction system and it matches the player's
            // faction; faction-less units stay selectable.
            if (unitReferences.FactionSystemReference != null && playerController.Faction == unitReferences.FactionSystemReference.Faction)
            {
                continue;
            }
            
            validPositionsList.Add(position);
        }

        return validPositionsList;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }


        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError($"Not in Map Bounds");
            return false;
        }
        // The chosen cell must hold a character, not just be inside the map.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError($"No Character on that GridPosition");
            return false;
        }

        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        // Allies are rejected, but a unit with no faction system passes, with only a log message.
        if (unitReferences.FactionSystemReference != null)
        {
            if (unitReferences.FactionSystemReference.Faction == playerController.Faction)
            {
                Debug.LogError($"Attempting to Zap an allied unit");
                return false;
            }
            
        }
        else
        {
            Debug.Log($"Unit has no faction (or at least, no faction system), damaging indiscriminately");
        }


        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {

        

        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

        // Damage is applied right away, before the animation runs; units without a health system
        // take none.
        if (unitReferences.HealthSystemReference != null)
        {
            unitReferences.HealthSystemReference.Damage(ZAP_DAMAGE);
        }

        // The target cell and the references captured here are used later, when the queued
        // animation runs.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Spotlight(targetPositions[0], unitReferences));

    }

    IEnumerator Spotlight(GridPosition position, PathfindingController.UnitReferences unitReferences)
    {

        // Spawned 5 units above the cell. Euler(90, 0, 0) turns the prefab's forward axis to point
        // straight down.
        GameObject gameObject = MainGameplayController.Instance.SpawnUnsycProxyPrefab(position.GetWorldPosition(5f), Quaternion.Euler(90f,0f,0f), spotlightActionPrefabPath);

        float actionDuration = gameObject.GetComponent<Spotlight_ActionController>().GetActionDuration();

        // Splits the effect's duration around the hurt animation: a 3-second action waits 1.5 s,
        // plays the hurt animation, then waits another 1.5 s.
        yield return new WaitForSeconds(actionDuration/2f);

        if (unitReferences.WelbevexCharacterController != null)
        {
            unitReferences.WelbevexCharacterController.FinalHurtAnimation();
        }

        yield return new WaitForSeconds(actionDuration/2f);


    }
}
