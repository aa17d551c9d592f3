/// <summary>
/// Scene names for SceneUtil.SwitchToScene; each must match a scene in the build list.
/// </summary>
public static class Scenes
{
    public const string menuScreen = "menu";
    public const string lobbyMenu = "lobbyMenu";
    public const string lobbySetting = "lobbySetting";
    public const string lobbyRoom = "lobbyRoom";
    public const string gridMaker = "gridMaker";
}
