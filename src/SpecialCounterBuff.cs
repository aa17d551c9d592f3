/// <summary>
/// Id 2008: the character's special is countered until the end of its owner's next turn.
/// </summary>
public class SpecialCounterBuff : Buff
{
    public bool IsSpecialCountered => true;
}
