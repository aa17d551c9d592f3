/// <summary>
/// Id 2004: the character cannot use its special until the end of its owner's next turn.
/// </summary>
public class SpecialActionBlockCharacter : Buff
{
    public bool IsSpecialActionBlockedCharacter => true;
}
