using System;
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;

/// <summary>
/// Server side of the staging scene: gives each joining player a FusionStagingPlayerRegistration,
/// keeps the players that register through it, and loads the game scene once as many players have
/// registered as the lobby host said its lobby holds. Kept into the game scene, where
/// MainGameplayController reads the player list.
/// </summary>
public class FusionStagingServerController : NetworkBehaviour, INetworkRunnerCallbacks
{
    [SerializeField] private NetworkObject playerRegistrationPrefab;

    public static FusionStagingServerController Instance { get; private set; }

    private Dictionary<PlayerRef, PlayerInfo> playerListMap = new Dictionary<PlayerRef, PlayerInfo>();
    private Dictionary<PlayerRef, NetworkObject> registrations = new Dictionary<PlayerRef, NetworkObject>();
    /// <summary>
    /// Set by the lobby host's registration; 0 until then, so the game cannot start without it.
    /// </summary>
    private int expectedPlayerCount = 0;
    private bool gameSceneLoading = false;

    private void Awake()
    {
        // A staging scene loaded again starts a new match, so its controller replaces the kept one.
        if (Instance != null && Instance != this)
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public override void Spawned()
    {
        base.Spawned();
        if (!HasStateAuthority) return;

        Runner.AddCallbacks(this);
        // Players that joined before this object was spawned get their registration object now.
        foreach (PlayerRef player in Runner.ActivePlayers)
        {
            SpawnRegistration(player);
        }
    }

    /// <summary>
    /// The registered players (server only). The same dictionary is returned on each call, and a
    /// player that leaves is removed from it.
    /// </summary>
    public Dictionary<PlayerRef, PlayerInfo> GetPlayerListMap()
    {
        return playerListMap;
    }

    /// <summary>
    /// Called on the server by a player's registration RPC. A non-zero lobbyPlayerCount (sent by
    /// the lobby host) sets how many players must register before the game starts.
    /// </summary>
    public void RegisterPlayer(PlayerRef player, string playerName, Role role, int lobbyPlayerCount)
    {
        playerListMap[player] = new PlayerInfo(playerName, role);
        if (lobbyPlayerCount > 0)
        {
            expectedPlayerCount = lobbyPlayerCount;
        }
        Debug.Log($"(server) registered {playerName} as {role} ({playerListMap.Count}/{expectedPlayerCount})");
    }

    /// <summary>
    /// The game scene is loaded from the simulation step, not from inside a callback or RPC.
    /// </summary>
    public override void FixedUpdateNetwork()
    {
        if (!HasStateAuthority || gameSceneLoading) return;

        if (expectedPlayerCount > 0 && playerListMap.Count >= expectedPlayerCount)
        {
            gameSceneLoading = true;
            Runner.SetActiveScene(GameScenes.game);
        }
    }

    private void SpawnRegistration(PlayerRef player)
    {
        // Registration is for staging only; players joining after the game scene loads get none.
        if (gameSceneLoading || registrations.ContainsKey(player)) return;

        registrations[player] = Runner.Spawn(playerRegistrationPrefab, Vector3.zero, Quaternion.identity, player);
    }

    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {
        SpawnRegistration(player);
    }

    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {
        playerListMap.Remove(player);
        if (registrations.TryGetValue(player, out NetworkObject registration))
        {
            registrations.Remove(player);
            if (registration != null)
            {
                runner.Despawn(registration);
            }
        }
    }

    #region Unused callbacks
    public void OnInput(NetworkRunner runner, NetworkInput input) { }
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
    public void OnConnectedToServer(NetworkRunner runner) { }
    public void OnDisconnectedFromServer(NetworkRunner runner) { }
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
    public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason) { }
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data) { }
    public void OnSceneLoadDone(NetworkRunner runner) { }
    public void OnSceneLoadStart(NetworkRunner runner) { }
    #endregion
}
