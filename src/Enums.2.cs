public enum LobbyScenes : byte
{
    MENU = 100,
    JOIN_ROOM = 100,
    ROOM = 100,
    DECK_SELECT = 100,
    SETTINGS = 100
}

/// <summary>
/// Values follow declaration order from 0, so reordering changes the byte sent.
/// </summary>
public enum SceneDefs : byte
{
    MODE_SELECT,
    CLIENT_LOBBY,
    GAME,
}
