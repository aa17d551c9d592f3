/// <summary>
/// Id 2007: the character's attack is countered until the end of its owner's next turn.
/// </summary>
public class AttackCounterBuff : Buff
{
    public bool IsAttackCountered => true;
}
