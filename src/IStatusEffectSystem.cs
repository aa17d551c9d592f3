/*
 * Networked status flags: immunity to all negative statuses, snare, disarm, untargetable, and
 * counters on movement, attack and special.
 */
using Fusion;

public interface IStatusEffectSystem
{
	NetworkBool AllNegativeStatusImmune { get; set; }
	NetworkBool Snared { get; set; }
    NetworkBool Disarmed { get; set; }
    NetworkBool Untargetable { get; set; }
    NetworkBool MovementCountered { get; set; }
    NetworkBool AttackCountered { get; set; }
    NetworkBool SpecialCountered { get; set; }
}
