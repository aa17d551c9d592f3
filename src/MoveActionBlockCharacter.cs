/// <summary>
/// Id 2002: the character cannot move until the end of its owner's next turn.
/// </summary>
public class MoveActionBlockCharacter : Buff
{
    public bool IsMoveActionBlockedCharacter => true;
}
