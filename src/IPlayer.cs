/*
 * Networked per-player state: a name held in a 32-capacity NetworkString, and flags that block
 * movement, attack, special or player actions, or mark player actions as countered.
 */
using Fusion;

public interface IPlayer
{
    public NetworkString<_32> PlayerName { get; set; }
    
    public NetworkBool MovementBlockedPlayer {get; set;}
    public NetworkBool AttackBlockedPlayer { get; set; }
    public NetworkBool SpecialBlockedPlayer { get; set; }
    public NetworkBool PlayerActionBlockedPlayer { get; set; }
    public NetworkBool PlayerActionCounteredPlayer { get; set; }

}
