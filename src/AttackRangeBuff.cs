using Fusion;

/// <summary>
/// Id 2009 adds 1 attack range until the end of the holder owner's next turn. The class buff
/// 100001 adds 1 while enough allies share the holder's class.
/// </summary>
public class AttackRangeBuff : Buff
{
    public int AttackRangeModifier { get; private set; }

    protected override void Initialize()
    {
        // A class buff starts at 0 and is checked at each of its owner's turn ends.
        AttackRangeModifier = IsClassBuff ? 0 : 1;
    }

    protected override void OnTurnEndResolve(PlayerRef player)
    {
        if (!IsClassBuff)
        {
            base.OnTurnEndResolve(player);
            return;
        }

        int bonus = ClassBonus();
        if (bonus != AttackRangeModifier)
        {
            AttackRangeModifier = bonus;
            RefreshOwner();
        }
    }
}
