/// <summary>
/// Id 3002: the player's characters cannot attack until the end of that player's next turn.
/// </summary>
public class AttackActionBlockPlayer : Buff
{
    public bool IsAttackActionBlockedPlayer => true;
}
