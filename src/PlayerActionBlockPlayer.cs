/// <summary>
/// Id 3004: the player cannot play cards until the end of that player's next turn.
/// </summary>
public class PlayerActionBlockPlayer : Buff
{
    public bool IsPlayerActionBlockedPlayer => true;
}
