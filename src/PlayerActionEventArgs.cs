using System;
using Fusion;

/// <summary>
/// Payload of the stages of a played card: the card, the player who played it and its targets.
/// </summary>
public class PlayerActionEventArgs : EventArgs
{
    public ICardAction Card { get; }
    public PlayerRef Sender { get; }
    public GridPositionFusion[] Targets { get; }

    public PlayerActionEventArgs(ICardAction card, PlayerRef sender, GridPositionFusion[] targets)
    {
        Card = card;
        Sender = sender;
        Targets = targets;
    }
}
