using System;
using Fusion;

/// <summary>
/// Payload of the turn change seen on every peer, built from the networked CurrentPlayerTurn.
/// </summary>
public class TurnChangeEventPrimitiveArgs : EventArgs
{
    public PlayerRef CurrentPlayer { get; }
    public PlayerRef NextPlayer { get; }

    public TurnChangeEventPrimitiveArgs(int current, int next)
    {
        CurrentPlayer = current;
        NextPlayer = next;
    }
}
