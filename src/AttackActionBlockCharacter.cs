/// <summary>
/// Id 2003: the character cannot attack until the end of its owner's next turn.
/// </summary>
public class AttackActionBlockCharacter : Buff
{
    public bool IsAttackActionBlockedCharacter => true;
}
