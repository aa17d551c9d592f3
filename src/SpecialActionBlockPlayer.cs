/// <summary>
/// Id 3003: the player's characters cannot use specials until the end of that player's next turn.
/// </summary>
public class SpecialActionBlockPlayer : Buff
{
    public bool IsSpecialActionBlockedPlayer => true;
}
