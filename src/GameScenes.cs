/// <summary>
/// Build indices of the networked scenes, as StartGameArgs.Scene and Runner.SetActiveScene take them.
/// </summary>
public static class GameScenes
{
    public const int gameStaging = 5;
    public const int game = 6;
    public const int testingMain = 9;
}
