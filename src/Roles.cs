/// <summary>
/// Defines the two role names, player and spectator, as string constants.
/// </summary>
public class Roles
{
    public const string PLAYER = "Player";
    public const string SPECTATOR = "Spectator";
}
