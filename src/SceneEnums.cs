/// <summary>
/// MENU starts at 100, so lobby scene values never overlap SceneDefs values 0 to 2.
/// </summary>
public enum LobbyScenes : byte
{
    MENU = 100,
    JOIN_ROOM,
    ROOM,
    DECK_SELECT,
    SETTINGS
}

public enum SceneDefs : byte
{
    MODE_SELECT,
    CLIENT_LOBBY,
    GAME,
}
