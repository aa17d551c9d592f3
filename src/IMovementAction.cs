using System;

/// <summary>
/// A character's move. Implementations are components added to the character by type.
/// </summary>
public interface IMovementAction : IWelbevexAction
{
    /// <summary>
    /// Raised on the server once the character stands on its new cell.
    /// </summary>
    event EventHandler<MovementEventArgs> OnMovementActionEnd;

    /// <summary>
    /// Component type for a movement id from the card data; null means the character cannot move.
    /// </summary>
    static Type GetMovementType(int movementType)
    {
        return movementType switch
        {
            1 => typeof(Movement_Walk),
            _ => null
        };
    }
}
