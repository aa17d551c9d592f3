/// <summary>
/// A unit card spawns a character; an action card applies its effect at once.
/// </summary>
public enum CardType
{
    Unit,
    Action
}
