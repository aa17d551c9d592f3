/// <summary>
/// Fixed rules of a match.
/// </summary>
public static class StaticGameProperties
{
    public const float TURN_DURATION = 60f;
    public const int INITIAL_PLAYER_STAMINA = 3;
    public const int MAX_PLAYER_STAMINA = 10;
    public const int INCREMENT_PLAYER_STAMINA = 1;
    public const int CHARACTER_STAMINA = 2;

    /// <summary>
    /// One card of each kind is drawn at the start of a player's first card turn.
    /// </summary>
    public static readonly InitialCardType[] INITIAL_CARDS = { InitialCardType.ClassOne, InitialCardType.ClassTwo, InitialCardType.ClassThree, InitialCardType.Action };

    /// <summary>
    /// When true, turn cycle 0 is the bench-warmer round: each player places one of PREGAME_UNIT_IDS,
    /// or gets a random one when its turn ends.
    /// </summary>
    public const bool TURN_ZERO_ACTIVE = true;
    public static readonly int[] PREGAME_UNIT_IDS = { 7, 13, 501 };
}
