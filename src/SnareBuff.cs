/// <summary>
/// Id 2001: the character is snared until the end of its owner's next turn.
/// </summary>
public class SnareBuff : Buff
{
    public bool IsSnared => true;
}
