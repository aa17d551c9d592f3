/// <summary>
/// Id 2006: the character's movement is countered until the end of its owner's next turn.
/// </summary>
public class MovementCounterBuff : Buff
{
    public bool IsMovementCountered => true;
}
