using Fusion;
using UnityEngine;

/// <summary>
/// Spawned by the staging server for each joining player, with that player's input authority. On
/// the owning peer it registers the player with the server: session name, lobby role and, from the
/// lobby host only, how many members the lobby holds.
/// </summary>
public class FusionStagingPlayerRegistration : NetworkBehaviour
{
    public override void Spawned()
    {
        base.Spawned();
        if (!HasInputAuthority) return;

        string playerName = PlayerPrefs.GetString(PlayerPrefsKeys.PlayerNameSession, "Guest");
        // Without a lobby the player counts as a player and sets no member count.
        Role role = Role.Player;
        int lobbyPlayerCount = 0;
        LobbyRepository lobbyRepository = LobbyRepository.Instance;
        if (lobbyRepository != null && lobbyRepository.GetLobby() != null)
        {
            string localId = lobbyRepository.GetLocalPlayerId();
            role = lobbyRepository.GetAllPlayers().Exists(e => e.Id == localId) ? Role.Player : Role.Spectator;
            // Spectators join the session too, so every member is counted.
            if (localId == lobbyRepository.GetHostId())
            {
                lobbyPlayerCount = lobbyRepository.GetAllClients().Count;
            }
        }

        RPC_RegisterPlayer(playerName, role, lobbyPlayerCount);
    }

    /// <summary>
    /// lobbyPlayerCount is 0 from members other than the lobby host.
    /// </summary>
    [Rpc(RpcSources.InputAuthority, RpcTargets.StateAuthority)]
    public void RPC_RegisterPlayer(string playerName, Role role, int lobbyPlayerCount)
    {
        FusionStagingServerController.Instance.RegisterPlayer(Object.InputAuthority, playerName, role, lobbyPlayerCount);
    }
}
