/// <summary>
/// Id 3005: the player's next card is countered. The buff ends once it has countered one.
/// </summary>
public class PlayerActionCounterBuff : Buff
{
    public bool IsPlayerActionCountered => true;

    protected override void Initialize()
    {
        if (Owner is ICardSystem cardSystem)
        {
            cardSystem.OnPlayerActionCounter += Player_OnPlayerActionCounter;
        }
    }

    protected override void DropListeners()
    {
        base.DropListeners();
        if (Owner is ICardSystem cardSystem)
        {
            cardSystem.OnPlayerActionCounter -= Player_OnPlayerActionCounter;
        }
    }

    private void Player_OnPlayerActionCounter(object sender, PlayerActionEventArgs e)
    {
        RemoveBuff();
    }
}
