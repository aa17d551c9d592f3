using Fusion;
using UnityEngine;

/// <summary>
/// Networked state of the player controller: written by the server, read by every peer.
/// </summary>
public partial class FusionGameplayPlayerController
{
    [Networked] public PlayerRef PlayerRef { get; set; }
    /// <summary>
    /// The player's reserved cell beside the grid.
    /// </summary>
    [Networked] public GridPositionFusion CurrentPosition { get; set; }
    [Networked] public int Faction { get; set; }
    [Networked, Capacity(32)] public NetworkString<_32> PlayerName { get; set; }
    [Networked] public Color PlayerAssociatedColor { get; set; }

    [Networked] public int CurrentStamina { get; set; }
    [Networked] public int MaxStamina { get; set; }

    [Networked] public int CurrentDeckSize { get; set; }
    /// <summary>
    /// Card id per hand slot; 0 is an empty slot. A change resyncs the local hand.
    /// </summary>
    [Networked(OnChanged = nameof(OnServerHandChangeCallback)), Capacity(7)] public NetworkArray<int> PlayerHand { get; }
    /// <summary>
    /// Display order per hand slot; -1 is an empty slot.
    /// </summary>
    [Networked, Capacity(7)] public NetworkArray<int> PlayerCardHandPositions { get; }

    [Networked, Capacity(64)] public NetworkArray<NetworkedBuff> Buffs { get; }

    [Networked] public NetworkBool MovementBlockedPlayer { get; set; }
    [Networked] public NetworkBool AttackBlockedPlayer { get; set; }
    [Networked] public NetworkBool SpecialBlockedPlayer { get; set; }
    [Networked] public NetworkBool PlayerActionBlockedPlayer { get; set; }
    [Networked] public NetworkBool PlayerActionCounteredPlayer { get; set; }
}
