/// <summary>
/// The event a buff listens to: the end of a player's turn, or the death of a character.
/// </summary>
public enum BuffListenerType
{
    TurnEndResolve,
    HealthDeath
}
