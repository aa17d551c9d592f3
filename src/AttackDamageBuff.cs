using Fusion;

/// <summary>
/// Ids 1, 2 and 3 lower attack damage by 1, 2 or 3 until the end of the holder owner's next turn.
/// The class buffs 100000 and 100002 add 1 while enough allies share the holder's class.
/// </summary>
public class AttackDamageBuff : Buff
{
    public int AttackDamageModifier { get; private set; }

    protected override void Initialize()
    {
        // A class buff starts at 0 and is checked at each of its owner's turn ends.
        AttackDamageModifier = IsClassBuff ? 0 : -BuffId;
    }

    protected override void OnTurnEndResolve(PlayerRef player)
    {
        if (!IsClassBuff)
        {
            base.OnTurnEndResolve(player);
            return;
        }

        int bonus = ClassBonus();
        if (bonus != AttackDamageModifier)
        {
            AttackDamageModifier = bonus;
            RefreshOwner();
        }
    }
}
