using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Movement 1: walks to one free cell reachable by a path no longer than MovementRange. No move
/// while Snared. Cost 1.
/// </summary>
public class Movement_Walk : MonoBehaviour, IMovementAction
{
    /// <summary>
    /// Seconds the walk visual spends on each cell of the path.
    /// </summary>
    private static readonly float STEP_DURATION = 0.25f;

    private WelbevexCharacterController controller;

    public event EventHandler<MovementEventArgs> OnMovementActionEnd;

    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public string ActionName => "Movement_Walk";
    public int StaminaCost => 1;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;

    public void Setup(WelbevexCharacterController controller)
    {
        this.controller = controller;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        if (positionsSoFar.Length >= SelectionCount || controller.Snared)
        {
            return new List<GridPosition>();
        }

        return PathfindingController.Instance.FindAllReachableCellsPrimitive(controller.GetGridPosition(), controller.MovementRange);
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length != SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is not the number of targets ({SelectionCount})");
            return false;
        }

        if (controller.Snared)
        {
            Debug.LogError("Character is snared");
            return false;
        }

        List<GridPosition> path = PathfindingController.Instance.FindPath(controller.GetGridPosition(), targetPositions[0]);
        if (path == null || path.Count > controller.MovementRange)
        {
            Debug.LogError($"No path within range {controller.MovementRange} to {targetPositions[0]}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// The character takes its new cell at once; the walk along the path is queued as a visual.
    /// </summary>
    public void Invoke(GridPosition[] targetPositions)
    {
        GridPosition start = controller.GetGridPosition();
        GridPosition target = targetPositions[0];
        List<GridPosition> path = PathfindingController.Instance.FindPath(start, target);

        PathfindingController.Instance.CharacterMoveOnGrid(start, target);
        controller.SetGridPosition(new GridPositionFusion(target));

        MainGameplayController.Instance.EnqueueSequentialAnimation(Walk(start, path));

        OnMovementActionEnd?.Invoke(this, new MovementEventArgs());
    }

    IEnumerator Walk(GridPosition start, List<GridPosition> path)
    {
        controller.WalkingAnimation(true);

        GridPosition previous = start;
        foreach (GridPosition step in path)
        {
            // Yaw from the grid offset, with grid y as forward.
            float angle = Mathf.Atan2(step.x - previous.x, step.y - previous.y) * Mathf.Rad2Deg;
            controller.RotateCharacter(Quaternion.Euler(0, angle, 0));
            controller.MoveCharacter(step.GetWorldPosition(1f));
            previous = step;

            yield return new WaitForSeconds(STEP_DURATION);
        }

        controller.WalkingAnimation(false);
    }
}
