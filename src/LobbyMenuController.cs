/*
 * Handles the lobby menu. Host opens lobby settings, and back returns to the menu screen. Join
 * enters a lobby by code as a spectator, then switches to the player role if there is room.
 */
using UnityEngine;
using TMPro;

public class LobbyMenuController : MonoBehaviour
{

    [SerializeField] private TMP_InputField lobbyCodeField;

    
    public void OnHostButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.lobbySetting);
    }

    public async void OnJoinButtonClicked() {
        // Anything other than a 6-character code is ignored.
        if (lobbyCodeField.text.Length != 6) return;
        string playerName = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession, "Guest123(report this)");

        await LobbyRepository.Instance.JoinLobby(lobbyCodeField.text, PlayerUtils.CreateJoiningPlayer(playerName, "Spectator"));
        // A null lobby after the join means it failed, so the player stays on this screen.
        if (LobbyRepository.Instance.GetLobby() == null) return;

        // The role is upgraded only while the player count is below the maximum; otherwise the
        // player stays a spectator.
        if (LobbyRepository.Instance.GetPlayerCount() < LobbyRepository.Instance.GetMaxPlayers()) {
            await LobbyRepository.Instance.UpdatePlayerData(PlayerUtils.CreatePlayerDataKVP(PlayerDataObjectKey.ROLE, "Player"));
        }
        SceneUtil.SwitchToScene(Scenes.lobbyRoom);

    }

    public void OnBackButtonClicked() {
        SceneUtil.SwitchToScene(Scenes.menuScreen);
    }
}
