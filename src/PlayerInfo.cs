using Fusion;

/// <summary>
/// A registered player in the staging server's player list (FusionStagingServerController), kept
/// on the server only.
/// </summary>
public class PlayerInfo
{
    public NetworkString<_32> PlayerName;
    /// <summary>
    /// Only players with Role.Player take turns; spectators watch.
    /// </summary>
    public Role Role;

    public PlayerInfo(NetworkString<_32> playerName, Role role)
    {
        PlayerName = playerName;
        Role = role;
    }
}
