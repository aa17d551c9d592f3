using System;

/// <summary>
/// Payload of a character move on the grid, raised before the character's position changes.
/// </summary>
public class PathfindingCharacterMoveEventArgs : EventArgs
{
    public ICharacter Character { get; }
    public GridPosition TargetPosition { get; }

    public PathfindingCharacterMoveEventArgs(ICharacter character, GridPosition targetPosition)
    {
        Character = character;
        TargetPosition = targetPosition;
    }
}
