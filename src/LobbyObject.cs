using System;

// Lobby Data Custom Object
public class LobbyObject
{
    public int maxPlayers;
    public int maxRounds;
    public int timePerTurn;
    public String map;
    public String lobbyName;
    /// <summary>
    /// FusionClientController treats the lobby value "No" as not ready.
    /// </summary>
    public String lobbyReady;
    public String sessionCode;
    
    public LobbyObject(int maxPlayers, int maxRounds, int timePerTurn, string map, string lobbyName, string lobbyReady, string sessionCode)
    {
        this.maxPlayers = maxPlayers;
        this.maxRounds = maxRounds;
        this.timePerTurn = timePerTurn;
        this.map = map;
        this.lobbyName = lobbyName;
        this.lobbyReady = lobbyReady;
        this.sessionCode = sessionCode;
    }
}
