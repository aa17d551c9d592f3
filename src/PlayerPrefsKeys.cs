/// <summary>
/// PlayerPrefs keys. Values are stored per device, so a key renamed here loses what was saved.
/// </summary>
public static class PlayerPrefsKeys
{
    /// <summary>
    /// The typed name, kept between runs. Same key as PlayerPrefsRepository, so both read one name.
    /// </summary>
    public const string PlayerNameStored = "PlayerName";
    /// <summary>
    /// The name used for this session: the typed name or a "Guest" name when none was typed.
    /// </summary>
    public const string PlayerNameSession = "PlayerNameSession";

    // Last lobby settings, loaded as the sliders' starting values.
    public const string LobbyMaxPlayerDefault = "LobbyMaxPlayerDefault";
    public const string LobbyMaxRoundDefault = "LobbyMaxRoundDefault";
    public const string LobbyTurnTimeLimitDefault = "LobbyTurnTimeLimitDefault";
    public const string MapIdDefault = "MapIdDefault";
}
