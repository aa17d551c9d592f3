/// <summary>
/// Id 2009 adds 1 attack range until the end of the holder owner's next turn. The class buff
/// 100001 adds 1 while enough allies share the holder's class.
/// </summary>
public class AttackRangeBuff : Buff
{
    public int AttackRangeModifier => IsClassBuff ? ClassModifier : 1;
}
