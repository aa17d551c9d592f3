/// <summary>
/// The current lobby's settings, held in memory for this process only; LobbySettingController
/// writes them when it creates or updates a lobby.
/// </summary>
public static class GameMetadata
{
    public static int maxPlayers;
    public static int maxRound;
    public static int turnTimeLimit;
    public static string mapId;
}
