/// <summary>
/// Id 3001: the player's characters cannot move until the end of that player's next turn.
/// </summary>
public class MoveActionBlockPlayer : Buff
{
    public bool IsMoveActionBlockedPlayer => true;
}
