/// <summary>
/// The kinds of character action. Every name is one action, because the selection code walks all of
/// them with Enum.GetValues.
/// </summary>
public enum ActionKeys
{
    MOVEMENT,
    ATTACK,
    SPECIAL
}
