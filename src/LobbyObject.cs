/*
 * Plain holder for lobby settings that CreateLobby hands to LobbyUtil to build the creation
 * options; the constructor copies each argument into the matching field, in order.
 */
using System;

// Lobby Data Custom Object
public class LobbyObject
{
    public int maxPlayers;
    public int maxRounds;
    public int timePerTurn;
    public String map;
    public String lobbyName;
    public String lobbyReady;
    public String sessionCode;
    
    public LobbyObject(int maxPlayer, int maxRound, int time, string map, string name, string ready, string session)
    {
        this.maxPlayers = maxPlayer;
        this.maxRounds = maxRound;
        this.timePerTurn = time;
        this.map = map;
        this.lobbyName = name;
        this.lobbyReady = ready;
        this.sessionCode = session;
    }
}
