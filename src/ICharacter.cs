/*
 * Describes a networked character with identity, movement, attack, special and health stats, and a
 * table of actions keyed by ActionKeys. Range and damage each pair a current value with a base
 * value, and movement, attack and special each carry their own blocked flag.
 */
using System.Collections.Generic;
using Fusion;

public interface ICharacter {
	int CharacterId { get; set; }
	
	NetworkString<_32> Name { get; set; }
	NetworkString<_32> ClassName { get; set; }
	
	int MovementType { get; set; }
	int MovementRange { get; set; }
	int BaseMovementRange { get; set; }
	NetworkBool MovementBlockedCharacter { get; set; }
	
	int AttackType { get; set; }
	int AttackRange { get; set; }
	int BaseAttackRange { get; set; }
	int AttackDamage { get; set; }
	int BaseAttackDamage { get; set; }
	NetworkBool AttackBlockedCharacter { get; set; }
	
	int SpecialType { get; set; }
	NetworkBool SpecialBlockedCharacter { get; set; }
	
	int HealthType { get; set; }
	int BaseMaxHealth { get; set; }
	
	/// <summary>
	/// A list per key lets one key hold several actions, while GetAction returns a single one.
	/// </summary>
	Dictionary<ActionKeys, List<IWelbevexAction>> Actions { get; set; }

	GridPosition GetGridPosition();
	void SetGridPosition(GridPositionFusion newPosition);
	IWelbevexAction GetAction(ActionKeys action);
	bool HasSpecialAction();
}
