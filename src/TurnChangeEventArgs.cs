using System;
using Fusion;

/// <summary>
/// Payload of the turn events: the player whose turn ends, the player who gets the next turn, their
/// factions, and the stamina the old player had left.
/// </summary>
public class TurnChangeEventArgs : EventArgs
{
    public PlayerRef OldPlayer { get; }
    public PlayerRef NextPlayer { get; }
    public int OldFaction { get; }
    public int NextFaction { get; }
    public int OldStamina { get; }

    public TurnChangeEventArgs(PlayerRef oldPlayer, PlayerRef nextPlayer, int oldFaction, int nextFaction, int oldStamina)
    {
        OldPlayer = oldPlayer;
        NextPlayer = nextPlayer;
        OldFaction = oldFaction;
        NextFaction = nextFaction;
        OldStamina = oldStamina;
    }
}
