/*
 * Swaps the grid cells of two characters chosen one after the other. Both picks can be any
 * character on the board. Invoke updates the pathfinding grid and each character's stored grid
 * position at once, then queues a coroutine on MainGameplayController that shows a toast, waits
 * two seconds and moves each character's model to its new cell. Grid state therefore changes
 * before the visible movement happens.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_SWAP : ICardAction
{
    private static readonly int card_id = 10012;
    private static readonly int card_cost = 1;
    private FusionGameplayPlayerController playerController;
    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 2;
    /// <summary>
    /// Both picks are required; a swap needs two characters.
    /// </summary>
    public int MandatorySelectionCount => 2;

    public string ActionName => "PlayCard_SWAP";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> validPositionsList = new List<GridPosition>();


        // The number of positions chosen so far decides which cells are offered next.
        switch (positionsSoFar.Length)
        {
            case 0:
                validPositionsList = PathfindingController.Instance.FindAllCharactersPrimitive();
                break;
            case 1:
                validPositionsList = PathfindingController.Instance.FindAllCharactersPrimitive();
                // The already-picked character is removed so it cannot be swapped with itself;
                // Remove depends on GridPosition equality.
                validPositionsList.Remove(new GridPosition(positionsSoFar[0]));
                break;
            // Reached with two or more picks; logs an error and returns the empty list.
            default:
                Debug.LogError($"Shouldnt reach this");
                break;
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


        // Both positions are read by index, so this check relies on exactly two positions being
        // present.
        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError($"Not in Map Bounds");
            return false;
        }

        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[1]))
        {
            Debug.LogError($"Not in Map Bounds");
            return false;
        }


        // Each position must hold a character; faction does not matter, so allies and enemies can
        // both be swapped.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError($"No Character on that GridPosition");
            return false;
        }


        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[1]) != Occupant.Character)
        {
            Debug.LogError($"No Character on that GridPosition");
            return false;
        }



        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Both references are fetched before anything moves, so index 0 is always the unit that
        // began on targetPositions[0].
        PathfindingController.UnitReferences firstUnitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        PathfindingController.UnitReferences secondUnitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[1]);




        // Swaps the two occupants in the pathfinding grid, using the cells each character
        // currently reports.
        PathfindingController.Instance.CharacterSwapOnGrid(firstUnitReferences.CharacterReference.GetGridPosition(), secondUnitReferences.CharacterReference.GetGridPosition());

        // Each character stores the other's original cell, so character data matches the swapped
        // grid.
        firstUnitReferences.CharacterReference.SetGridPosition(new GridPositionFusion(targetPositions[1]));
        secondUnitReferences.CharacterReference.SetGridPosition(new GridPositionFusion(targetPositions[0]));

        // World targets are crossed in the same way, at height 1, so unitReferences[0] moves to
        // targetPositions[1] and unitReferences[1] to targetPositions[0].
        MainGameplayController.Instance.EnqueueSequentialAnimation(SWAP(new PathfindingController.UnitReferences[]{ firstUnitReferences, secondUnitReferences }, new Vector3[] {targetPositions[1].GetWorldPosition(1f), targetPositions[0].GetWorldPosition(1f) }));

    }

    IEnumerator SWAP(PathfindingController.UnitReferences[] unitReferences, Vector3[] targetPositions)
    {
        // The toast and the wait both last 2 seconds, so the models move only after the toast
        // ends.
        MainGameplayController.Instance.RPC_InformationToastRelay("SWAP ANIMATION PLAYING", 2f);

        yield return new WaitForSeconds(2f);

        unitReferences[0].WelbevexCharacterController.MoveCharacter(targetPositions[0]);
        unitReferences[1].WelbevexCharacterController.MoveCharacter(targetPositions[1]);
    }
}
