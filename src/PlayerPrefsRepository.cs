using UnityEngine;
using Fusion;

public class PlayerPrefsRepository
{
    public static PlayerPrefsRepository shared = new PlayerPrefsRepository();

    private string PLAYER_NAME = "PlayerName";
    /// <summary>
    /// Returns "Welbevex" when no name has been saved yet. Values are stored per device.
    /// </summary>
    public string GetPlayerName() => PlayerPrefs.GetString(PLAYER_NAME, "Welbevex");
    public void SetPlayerName(string playerName) => PlayerPrefs.SetString(PLAYER_NAME, playerName);
}
