/*
 * Starts a one-machine test session: on Start it instantiates a NetworkRunner prefab, enables
 * local input, registers itself for runner callbacks and starts a host game that loads the testing
 * main scene. All callback methods are empty, so it takes no action on runner events.
 */
using System.Collections.Generic;
using UnityEngine;
using Fusion;


public class TestingStagingController : MonoBehaviour, INetworkRunnerCallbacks
{
    [SerializeField]
    private NetworkRunner playerRunnerPrefab;
    private NetworkRunner _instanceRunner;

    // Start is called before the first frame update
    void Start()
    {
        var runner = Instantiate(playerRunnerPrefab);
        runner.name = "dummyName";

        // ProvideInput must be true for this runner to gather local input, which Fusion requests
        // through the OnInput callback.
        runner.ProvideInput = true;
        // Registering before StartSession lets callbacks reach this object from the start of the
        // session.
        runner.AddCallbacks(this);
        _instanceRunner = runner;

        StartSession();
    }

    private void StartSession()
    {
        // StartGame returns a task that is not awaited here, so Start finishes before the session
        // is running. Host mode makes this runner both server and a playing client, and the
        // NetworkSceneManagerDefault added to the runner's object loads the scene.
        _instanceRunner.StartGame(new StartGameArgs()
        {
            SessionName = "dummy session",
            GameMode = GameMode.Host,
            SceneManager = _instanceRunner.gameObject.AddComponent<NetworkSceneManagerDefault>(),
            Scene = GameScenes.testingMain,  //testing main scene
        }); ;
    }

    #region NetworkRunner Stub code. Should be emptyish.
    /// <summary>
    /// These empty bodies satisfy INetworkRunnerCallbacks; the runner still calls them, so handling
    /// for joins, input, shutdown or scene loads belongs here.
    /// </summary>
    public void OnPlayerJoined(NetworkRunner runner, PlayerRef player) { }
    public void OnPlayerLeft(NetworkRunner runner, PlayerRef player) { }
    public void OnInput(NetworkRunner runner, NetworkInput input) { }
    public void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input) { }
    public void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason) { }
    public void OnConnectedToServer(NetworkRunner runner) { }
    public void OnDisconnectedFromServer(NetworkRunner runner) { }
    public void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token) { }
    public void OnConnectFailed(NetworkRunner runner, Fusion.Sockets.NetAddress remoteAddress, Fusion.Sockets.NetConnectFailedReason reason) { }
    public void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message) { }
    public void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList) { }
    public void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data) { }
    public void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken) { }
    public void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, System.ArraySegment<byte> data) { }
    public void OnSceneLoadDone(NetworkRunner runner) { }
    public void OnSceneLoadStart(NetworkRunner runner) { }
    #endregion
}
