/*
 * Keeps one Fusion NetworkRunner, created in Awake and kept across scene loads, and starts it in
 * Client mode in one of two ways: the host finds a matching dedicated server, and other players
 * join a session by name. waitingForSessionJoin is set when an attempt begins and cleared only
 * when StartGame fails, so attempts never overlap and a successful start blocks later ones. After
 * a successful start, lobby polling in LobbyRepository stops, and the host path writes the Fusion
 * session name into the lobby data under SESSION_CODE. When the runner shuts down, the controller
 * returns to the menu scene, leaves the lobby and destroys itself.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Fusion;
using Fusion.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using Unity.Services.Lobbies.Models;

public class FusionClientController : MonoBehaviour, INetworkRunnerCallbacks
{
    private NetworkRunner _instanceRunner;
    [SerializeField] private NetworkRunner playerRunnerPrefab;
    [SerializeField] private LobbyRoomController lobbyRoomController;
    private bool waitingForSessionJoin;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        InstantiateRunner("Client");
        waitingForSessionJoin = false;
    }

    public void HostSession()
    {
        // Only the lobby's host may start; with no joined lobby GetHostId returns null, which
        // differs from a signed-in player's id, so the call stops here.
        if (LobbyRepository.Instance.GetHostId() != LobbyRepository.Instance.GetLocalPlayerId())
        {
            Debug.LogError("You are not host, you cannot start the game");
            return;
        }

        if (waitingForSessionJoin)
        {
            Debug.Log("[You are Host] You are already waiting for the session to start Currently waiting for Session Start");
            return;
        }
        
        // Check Max Lobby Numbers and see if you have that amount of players is ready is good

        if (LobbyRepository.Instance.GetLobby().Data[LobbyDataObjectKey.LOBBY_READY].Value == "No")
        {
            Debug.Log("Ready Check Failed");
            return;
        }

        // Reached when the lobby's ready value is anything but the exact string No, for example
        // Yes.
        StartClient();
    }

    /// <summary>
    /// Same host and in-progress checks as HostSession, but without the ready check, so it starts
    /// even while the lobby's ready value is No.
    /// </summary>
    public void HostSessionForce()
    {
        if (LobbyRepository.Instance.GetHostId() != LobbyRepository.Instance.GetLocalPlayerId())
        {
            Debug.LogError("You are not host, you cannot start the game");
            return;
        }

        if (waitingForSessionJoin)
        {
            Debug.Log("[You are Host] You are already waiting for the session to start Currently waiting for Session Start");
            return;
        }

        StartClient();
    }

    public void JoinSession(string sessionName)
    {
        if (waitingForSessionJoin)
        {
            Debug.Log("(Client) Currently waiting for Session Join");
            return;
        }

        StartClient(sessionName);
    }

    private async void StartClient()
    {
        // Set before the await so that a second call during matchmaking is rejected instead of
        // starting the runner again.
        waitingForSessionJoin = true;

        StartGameResult result = await StartSimulation();
        if (!result.Ok)
        {
            Debug.LogWarning($"Did not Start Client successfully, no active dedicated servers available or have suitable properties. Error Code: {result.ShutdownReason}");
            waitingForSessionJoin = false;
            return;
        }

        Fusion.Log.Debug($"Succesfully connected (HOSTING) to FusionSession named: {_instanceRunner.SessionInfo.Name}");

        if (lobbyRoomController != null)
        {
            lobbyRoomController.CleanUpEvents();
        }
        LobbyRepository.Instance.LobbyUpdate_Stop();

        // Builds lobby data that maps SESSION_CODE to the Fusion session name, then pushes it
        // through UpdateGameMetadata, which is meant for the host; the host check in HostSession
        // guards this path.
        Dictionary<string, DataObject> data = LobbyUtil.shared.CreateServerData(new string[] {LobbyDataObjectKey.SESSION_CODE}, new string[] {_instanceRunner.SessionInfo.Name});
        await LobbyRepository.Instance.UpdateGameMetadata(data);

    }

    private async void StartClient(string sessionName)
    {
        waitingForSessionJoin = true;

        StartGameResult result = await StartSimulation(sessionName);
        if (!result.Ok)
        {
            Debug.LogWarning($"Did not Start Client successfully, session may not exist. Error Code: {result.ShutdownReason}");
            waitingForSessionJoin = false;
            return;
        }
        
        // Unlike the host path, the join path writes no lobby data; it only tears down the room
        // screen events and stops lobby polling.
        Debug.Log($"Succesfully connected (JOINING) to NAME: {sessionName}");


        // CLEAN UP THE ROOM SCREEN
        lobbyRoomController.CleanUpEvents();
        LobbyRepository.Instance.LobbyUpdate_Stop();
    }

    private Task<StartGameResult> StartSimulation()
    {
        // No SessionName is given, so Fusion matches an existing session whose properties fit this
        // filter, with ServerIdleStatus set to 0. DisableClientSessionCreation stops the client
        // from creating a session when none matches.
        var customProps = new Dictionary<string, SessionProperty>();
        customProps.Add(ServerPropertyDictionaryKeys.ServerIdleStatus, 0);
        return _instanceRunner.StartGame(new StartGameArgs()
        {
            GameMode = GameMode.Client,
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(),
            Scene = SceneManager.GetActiveScene().buildIndex,
            SessionProperties = customProps,
            DisableClientSessionCreation = true
        });
    }

    private Task<StartGameResult> StartSimulation(string sessionName)
    {
        // Joins by exact name; with DisableClientSessionCreation, a name that matches no session
        // makes StartGame fail rather than create one.
        return _instanceRunner.StartGame(new StartGameArgs()
        {
            SessionName = sessionName,
            GameMode = GameMode.Client,
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(),
            Scene = SceneManager.GetActiveScene().buildIndex,
            DisableClientSessionCreation = true
        });
    }

    private void InstantiateRunner(string runnerName)
    {
        Debug.Assert(_instanceRunner == null || !_instanceRunner.IsShutdown, "Active Runner already present in FusionClientController");

        NetworkRunner networkRunner = Instantiate<NetworkRunner>(playerRunnerPrefab);
        networkRunner.name = runnerName;
        // ProvideInput makes the runner gather local input on each tick through its OnInput
        // callbacks.
        networkRunner.ProvideInput = true;
        networkRunner.AddCallbacks(this);
        _instanceRunner = networkRunner;
    }

    public void KillActiveRunner()
    {
        // Destroys this controller's GameObject; the runner was instantiated from the prefab as a
        // separate object.
        Destroy(gameObject);
    }

    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player)
    {

    }

    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player)
    {

    }

    public void OnInput(NetworkRunner runner, NetworkInput input)
    {
        
    }

    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input)
    {

    }

    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason)
    {
        // The scene switch starts first; LeaveLobbyThenDie is async void, so OnShutdown returns
        // before the lobby leave finishes.
        SceneUtil.SwitchToScene(Scenes.menuScreen);
        LeaveLobbyThenDie();
    }

    private async void LeaveLobbyThenDie()
    {
        await LobbyRepository.Instance.LeaveLobby();
        // LeaveLobby catches LobbyServiceException itself, so this destroy still runs after a
        // lobby service failure.
        Destroy(this.gameObject);
    }

    public void OnConnectedToServer(NetworkRunner runner)
    {

    }

    public void OnDisconnectedFromServer(NetworkRunner runner)
    {

    }

    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token)
    {

    }

    public void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason)
    {

    }

    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message)
    {

    }

    // Automatically called by Fusion
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList)
    {
    
    }

    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data)
    {

    }

    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) {

    }

    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data) {

    }


    public void OnSceneLoadDone(NetworkRunner runner)
    {
        
    }

    public void OnSceneLoadStart(NetworkRunner runner)
    {
        
    }

    public async void JoinLobby(string lobbyName)
    {
        StartGameResult result = await JoinLobby(_instanceRunner, lobbyName);
        
        if (!result.Ok)
        {
            Debug.LogWarning($"Did not join lobby successfully. Error Code: {result.ShutdownReason}");
            return;
        }

        Debug.Log($"Fusion Client Controller: Succesfully connected to {lobbyName}");
    }

    public Task<StartGameResult> JoinLobby(NetworkRunner runner, string lobbyName)
    {
        // A null or empty name picks the default ClientServer lobby; any other name picks a Custom
        // lobby with that name.
        return runner.JoinSessionLobby(
            string.IsNullOrEmpty(lobbyName) ? SessionLobby.ClientServer : SessionLobby.Custom,
            lobbyName
        );
    }

    void ShowSessions()
    {
    }

}
