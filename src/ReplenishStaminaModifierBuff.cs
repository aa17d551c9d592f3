/// <summary>
/// Id 3006: the player gets 1 more stamina at the start of each of its turns. Permanent.
/// </summary>
public class ReplenishStaminaModifierBuff : Buff
{
    public readonly int staminaModifier = 1;
}
