using System;
using Fusion;

/// <summary>
/// Payload of a character's death: the character and the player that owned it.
/// </summary>
public class DeathEventArgs : EventArgs
{
    public ICharacter CharacterReference { get; set; }
    public PlayerRef Owner { get; set; }
}
