/*
 * String keys naming the lobby's Data entries; HostSession reads LOBBY_READY and the host start
 * path writes SESSION_CODE through them.
 */
using System;


// Data Fields for the Lobby
public class LobbyDataObjectKey
{
    public static String MAX_PLAYERS = "LobbyMaxPlayers";
    public static String MAX_ROUNDS = "LobbyMaxRounds";
    public static String TIME_PER_TURN = "LobbyTimePerTurn";
    public static String MAP = "LobbyMap";
    public static String LOBBY_NAME = "LobbyName";
    public static String LOBBY_READY = "LobbyReady";
    public static String SESSION_CODE = "SessionCode";
}
