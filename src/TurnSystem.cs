using System.Collections.Generic;
using System.Linq;
using Fusion;

/// <summary>
/// Server-side turn order of the players whose role is Player, ordered by PlayerRef. A turn cycle
/// ends when the last player in the order passes. Cycle 0 is the bench-warmer round, cycle 1 the
/// first round with cards.
/// </summary>
public class TurnSystem
{
    private readonly List<PlayerRef> turnOrder;
    private int currentIndex = 0;
    private int turnCycleCount = 0;

    public TurnSystem(Dictionary<PlayerRef, PlayerInfo> players)
    {
        turnOrder = players.Where(p => p.Value.Role == Role.Player)
                           .Select(p => p.Key)
                           .OrderBy(p => p.RawEncoded)
                           .ToList();
    }

    /// <summary>
    /// PlayerRef.None once no player is left.
    /// </summary>
    public PlayerRef GetCurrentPlayerTurn()
    {
        return turnOrder.Count == 0 ? PlayerRef.None : turnOrder[currentIndex];
    }

    /// <summary>
    /// The player PassTurn would give the turn to. Nothing changes.
    /// </summary>
    public PlayerRef GetNextPlayerTurn()
    {
        return turnOrder.Count == 0 ? PlayerRef.None : turnOrder[(currentIndex + 1) % turnOrder.Count];
    }

    /// <summary>
    /// The players still in the rotation, in turn order.
    /// </summary>
    public PlayerRef[] GetActivePlayers()
    {
        return turnOrder.ToArray();
    }

    public int GetCurrentPlayerCount()
    {
        return turnOrder.Count;
    }

    public int GetCurrentTurnCycleCount()
    {
        return turnCycleCount;
    }

    /// <summary>
    /// True while passing the turn would stay in cycle 0.
    /// </summary>
    public bool IsNextTurnCycleZero()
    {
        return turnCycleCount == 0 && currentIndex + 1 < turnOrder.Count;
    }

    /// <summary>
    /// Gives the turn to the next player. Passing from the last player starts a new cycle.
    /// </summary>
    public void PassTurn()
    {
        if (turnOrder.Count == 0)
        {
            return;
        }

        currentIndex++;
        if (currentIndex >= turnOrder.Count)
        {
            currentIndex = 0;
            turnCycleCount++;
        }
    }

    /// <summary>
    /// Takes the current player out of the rotation and gives the turn to the player after it.
    /// </summary>
    public void PassAndRemove()
    {
        if (turnOrder.Count == 0)
        {
            return;
        }

        turnOrder.RemoveAt(currentIndex);
        if (currentIndex >= turnOrder.Count)
        {
            currentIndex = 0;
            turnCycleCount++;
        }
    }
}
