/// <summary>
/// Ids 1, 2 and 3 lower attack damage by 1, 2 or 3 until the end of the holder owner's next turn.
/// The class buffs 100000 and 100002 add 1 while enough allies share the holder's class.
/// </summary>
public class AttackDamageBuff : Buff
{
    public int AttackDamageModifier => IsClassBuff ? ClassModifier : -BuffId;
}
