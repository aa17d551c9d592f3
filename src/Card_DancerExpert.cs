/*
 * Spawns a character for card id 9 on one empty cell and runs its entry action immediately. Every
 * unoccupied cell is offered as a choice, and ValidateAction refuses anything but exactly one
 * in-bounds, empty cell. Invoke trusts that result and reads targetPositions[0] directly.
 */
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_DancerExpert : ICardAction
{
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 9;
    
    private static readonly int card_cost = 3;

    public string ActionName => "Card_DancerExpert";
    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight { get => GridHighlightType.Ally;}

    public int SelectionCount { get => 1;}

    public int MandatorySelectionCount => 1;
    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        return PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        // The count, bounds and occupancy tests run in that order. For instance, an empty array
        // gets past this check (0 > 1 is false) but fails the next one, before any element is
        // read.
        if (targetPositions.Length > this.SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }
    
        if (targetPositions.Length < 1)
        {
            Debug.LogError("No targetPosition provided to spawn unit on");
            return false;
        }

        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }

        if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
        {
            Debug.LogError("Cell is Occupied");
            return false;
        }
    
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Hands the sender and CardId 9 to the spawner. The returned NetworkObject must be
        // non-null, because its component is fetched on the next statement.
        NetworkObject networkSpawned = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender,
            CardId);

        // Runs the spawned unit's entry action at once with no targets; the spawned object must
        // carry an WelbevexCharacterController.
        networkSpawned.GetComponent<WelbevexCharacterController>().GetEntryAction().EntryInvoke(null);
    }
}
