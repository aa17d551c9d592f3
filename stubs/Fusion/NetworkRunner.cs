// Stand-in for Photon Fusion (NetworkRunner): one process, one simulation; the Host/Server runner holds the session and ticks every spawned object.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Fusion
{
    /// <summary>
    /// A Host or Server runner holds a session: its players, its spawned objects and its network
    /// scene. A Client runner joins a session of this process and shares that simulation. RPCs are
    /// plain calls; the running server has state authority over every object.
    /// </summary>
    public class NetworkRunner : MonoBehaviour
    {
        public delegate void OnBeforeSpawned(NetworkRunner runner, NetworkObject obj);

        private static readonly List<NetworkRunner> _instances = new List<NetworkRunner>();

        private readonly List<INetworkRunnerCallbacks> _callbacks = new List<INetworkRunnerCallbacks>();
        private NetworkRunner _server;   // the runner holding this runner's session (itself for Host/Server)
        private PlayerRef _player;       // this runner's own player (None for a Server)

        // Session state, kept on the server runner.
        private readonly List<NetworkRunner> _peers = new List<NetworkRunner>();
        private readonly List<PlayerRef> _players = new List<PlayerRef>();
        private readonly List<NetworkObject> _objects = new List<NetworkObject>();
        private SessionInfo _session;
        private PlayerRef _localPlayer;
        private int _nextPlayer;
        private uint _lastId;
        private int _tick;
        private int _scene = -1;
        private bool _sceneLoaded;
        private int? _loadingScene;
        private readonly Queue<NetworkObject> _spawnQueue = new Queue<NetworkObject>();
        private bool _spawning;

        // An engine reset (between tests) forgets every runner, and with them their sessions.
        static NetworkRunner()
        {
            Engine.OnReset += () =>
            {
                foreach (var runner in _instances.ToArray()) runner.OnDestroy();
                _instances.Clear();
            };
        }

        /// <summary>Every live runner of this process (stand-in extra).</summary>
        public static IReadOnlyList<NetworkRunner> Instances => _instances.Where(r => r != null).ToList();

        public bool ProvideInput { get; set; }
        public bool IsRunning { get; private set; }
        public bool IsShutdown { get; private set; }
        public bool IsServer => IsRunning && _server == this;
        public SessionInfo SessionInfo => _server?._session;
        /// <summary>The first player that joined through a runner of this process, the same for every runner of the session.</summary>
        public PlayerRef LocalPlayer => _server != null ? _server._localPlayer : PlayerRef.None;
        public IReadOnlyList<PlayerRef> ActivePlayers => _server != null ? _server._players : new List<PlayerRef>();
        public int Tick => _server != null ? _server._tick : 0;
        public float DeltaTime => Time.fixedDeltaTime;

        private void Awake()
        {
            _instances.Add(this);
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        // Destroyed without Shutdown (an engine reset): the runner just stops, without callbacks.
        private void OnDestroy()
        {
            IsRunning = false;
            IsShutdown = true;
            _instances.Remove(this);
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void AddCallbacks(params INetworkRunnerCallbacks[] callbacks)
        {
            foreach (var callback in callbacks)
            {
                if (callback != null && !_callbacks.Contains(callback)) _callbacks.Add(callback);
            }
        }

        /// <summary>
        /// Completes at once. Host/Server open a session (a Host joins it as its first player);
        /// a Client joins the session of this process named by SessionName, or else the first whose
        /// properties include all of SessionProperties, and fails with GameNotFound (then OnShutdown).
        /// </summary>
        public Task<StartGameResult> StartGame(StartGameArgs args)
        {
            if (IsRunning || IsShutdown) return Task.FromResult(new StartGameResult { Ok = false, ShutdownReason = ShutdownReason.Error });
            DontDestroyOnLoad(gameObject);
            foreach (var behaviour in GetComponentsInChildren<SimulationBehaviour>(true)) behaviour.Runner = this;
            AddCallbacks(GetComponentsInChildren<INetworkRunnerCallbacks>(true));

            if (args.GameMode == GameMode.Client)
            {
                NetworkRunner server = FindSession(args);
                if (server == null)
                {
                    Shutdown(true, ShutdownReason.GameNotFound);
                    return Task.FromResult(new StartGameResult { Ok = false, ShutdownReason = ShutdownReason.GameNotFound });
                }
                _server = server;
                IsRunning = true;
                server._peers.Add(this);
                server.Join(this);
                return Task.FromResult(new StartGameResult { Ok = true });
            }

            string name = string.IsNullOrEmpty(args.SessionName) ? Guid.NewGuid().ToString() : args.SessionName;
            if (_instances.Any(r => r != null && r.IsServer && r._session.Name == name))
            {
                Shutdown(true, ShutdownReason.ServerInRoom);
                return Task.FromResult(new StartGameResult { Ok = false, ShutdownReason = ShutdownReason.ServerInRoom });
            }
            _server = this;
            _session = new SessionInfo(name, args.SessionProperties);
            _peers.Add(this);
            _scene = args.Scene ?? -1;
            _tick = 1;
            IsRunning = true;
            // A Host, or a dedicated server alone, loads its scene now; a Server in a process that
            // also plays loads it when its first client joins.
            if (args.GameMode == GameMode.Host) Join(this);
            else if (Application.isBatchMode) LoadNetworkScene();
            return Task.FromResult(new StartGameResult { Ok = true });
        }

        /// <summary>Lists the sessions of this process through OnSessionListUpdated.</summary>
        public Task<StartGameResult> JoinSessionLobby(SessionLobby sessionLobby, string lobbyID = null)
        {
            var sessions = _instances.Where(r => r != null && r.IsServer).Select(r => r._session).ToList();
            Notify(callback => callback.OnSessionListUpdated(this, sessions));
            return Task.FromResult(new StartGameResult { Ok = true });
        }

        /// <summary>Stand-in extra: a player of another process joins this runner's session; returns its PlayerRef.</summary>
        public PlayerRef AddRemotePlayer()
        {
            if (_server == null || !_server.IsRunning) throw new InvalidOperationException("AddRemotePlayer needs a running session");
            return _server.Join(null);
        }

        public NetworkObject Spawn(NetworkObject prefab, Vector3? position = null, Quaternion? rotation = null,
            PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null) =>
            Spawn(prefab.gameObject, position, rotation, inputAuthority, onBeforeSpawned);

        /// <summary>Instantiates, assigns id and authority, sizes networked arrays, runs onBeforeSpawned, then Spawned().</summary>
        public NetworkObject Spawn(GameObject prefab, Vector3? position = null, Quaternion? rotation = null,
            PlayerRef? inputAuthority = null, OnBeforeSpawned onBeforeSpawned = null)
        {
            NetworkRunner server = _server;
            if (server == null || !server.IsRunning) throw new InvalidOperationException("Spawn needs a running session");
            GameObject instance = Instantiate(prefab, position ?? Vector3.zero, rotation ?? Quaternion.identity);
            NetworkObject obj = instance.GetComponent<NetworkObject>();
            if (obj == null) obj = instance.AddComponent<NetworkObject>();
            obj.InputAuthority = inputAuthority ?? PlayerRef.None;
            server.Attach(obj, true);
            onBeforeSpawned?.Invoke(server, obj);
            server.SpawnedNow(obj);
            return obj;
        }

        /// <summary>Its behaviours stop receiving runner callbacks, then the object is destroyed.</summary>
        public void Despawn(NetworkObject obj)
        {
            NetworkRunner server = _server;
            if (obj == null || server == null || !server._objects.Remove(obj)) return;
            foreach (NetworkBehaviour behaviour in obj.Behaviours)
                if (behaviour is INetworkRunnerCallbacks callback) server._callbacks.Remove(callback);
            obj.Runner = null;
            Destroy(obj.gameObject);
        }

        public bool TryFindObject(NetworkId id, out NetworkObject obj)
        {
            obj = _server == null ? null : _server._objects.FirstOrDefault(o => o != null && o.Id == id);
            return obj != null;
        }

        /// <summary>The player leaves (OnPlayerLeft); a runner of this process playing as it shuts down.</summary>
        public void Disconnect(PlayerRef player)
        {
            NetworkRunner server = _server;
            if (server == null || !server.Leave(player)) return;
            foreach (var peer in server._peers.ToArray())
            {
                if (peer != server && peer._player == player) peer.Shutdown(true, ShutdownReason.DisconnectedByPluginLogic);
            }
        }

        /// <summary>
        /// Stops this runner (OnShutdown with the reason). A Host/Server's shutdown ends the session:
        /// its clients shut down too and its objects are destroyed. A client's player leaves.
        /// </summary>
        public Task Shutdown(bool destroyGameObject = true, ShutdownReason shutdownReason = ShutdownReason.Ok)
        {
            if (IsShutdown) return Task.CompletedTask;
            IsShutdown = true;
            IsRunning = false;
            if (_server == this)
            {
                foreach (var peer in _peers.Where(p => p != this).ToArray()) peer.Shutdown(true, ShutdownReason.DisconnectedByPluginLogic);
                foreach (var obj in _objects.ToArray())
                {
                    if (obj == null) continue;
                    obj.Runner = null;
                    Destroy(obj.gameObject);
                }
                _objects.Clear();
            }
            else if (_server != null)
            {
                _server._peers.Remove(this);
                if (_server.IsRunning) _server.Leave(_player);
            }
            Notify(callback => callback.OnShutdown(this, shutdownReason));
            _instances.Remove(this);
            if (destroyGameObject && this != null) Destroy(gameObject);
            return Task.CompletedTask;
        }

        /// <summary>Loads the build index as the session's scene, then spawns its scene NetworkObjects in scene order.</summary>
        public void SetActiveScene(int sceneIndex)
        {
            NetworkRunner server = _server;
            if (server == null || !server.IsRunning) return;
            server._scene = sceneIndex;
            server._sceneLoaded = true;
            server.LoadScene(sceneIndex);
        }

        // One simulation tick of the session: inputs, FixedUpdateNetwork, then OnChanged callbacks.
        private void FixedUpdate()
        {
            if (!IsServer) return;
            _tick++;
            foreach (var peer in _peers.ToArray())
            {
                if (!peer.ProvideInput || !peer._player.IsValid) continue;
                var input = new NetworkInput();
                peer.Notify(callback => callback.OnInput(peer, input));
            }
            foreach (var behaviour in LiveBehaviours()) if (behaviour.isActiveAndEnabled) behaviour.FixedUpdateNetwork();
            foreach (var behaviour in LiveBehaviours()) behaviour.State?.CheckChanges(behaviour);
        }

        private void Update()
        {
            if (!IsServer) return;
            foreach (var behaviour in LiveBehaviours()) if (behaviour.isActiveAndEnabled) behaviour.Render();
        }

        private NetworkBehaviour[] LiveBehaviours()
        {
            _objects.RemoveAll(o => o == null);
            return _objects.ToArray().SelectMany(o => o.Behaviours).Where(b => b != null).ToArray();
        }

        private NetworkRunner FindSession(StartGameArgs args)
        {
            foreach (var runner in _instances.Where(r => r != null && r.IsServer))
            {
                SessionInfo session = runner._session;
                bool matches = !string.IsNullOrEmpty(args.SessionName)
                    ? session.Name == args.SessionName
                    : (args.SessionProperties ?? new Dictionary<string, SessionProperty>()).All(p =>
                        session.Properties.TryGetValue(p.Key, out SessionProperty value) && value.Equals(p.Value));
                if (matches) return runner;
            }
            return null;
        }

        // Server: a player joins (local is the runner of this process playing as it, null for a remote player).
        private PlayerRef Join(NetworkRunner local)
        {
            PlayerRef player = _nextPlayer++;
            if (local != null)
            {
                local._player = player;
                if (!_localPlayer.IsValid) _localPlayer = player;
            }
            _players.Add(player);
            if (!_sceneLoaded) LoadNetworkScene();
            foreach (var peer in _peers.ToArray()) peer.Notify(callback => callback.OnPlayerJoined(peer, player));
            return player;
        }

        // Server: a player leaves; false if it was not in the session.
        private bool Leave(PlayerRef player)
        {
            if (!_players.Remove(player)) return false;
            if (player == _localPlayer) _localPlayer = PlayerRef.None;
            foreach (var peer in _peers.ToArray()) peer.Notify(callback => callback.OnPlayerLeft(peer, player));
            return true;
        }

        private void LoadNetworkScene()
        {
            _sceneLoaded = true;
            if (_scene >= 0) LoadScene(_scene);
        }

        // The engine loads the scene at once, or at the end of the frame when asked from inside one.
        private void LoadScene(int sceneIndex)
        {
            foreach (var peer in _peers.ToArray()) peer.Notify(callback => callback.OnSceneLoadStart(peer));
            _loadingScene = sceneIndex;
            SceneManager.LoadScene(sceneIndex);
        }

        // Once the network scene is built, its NetworkObjects are spawned in scene order.
        private void OnSceneLoaded(Scene scene)
        {
            if (!IsServer || _loadingScene != scene.buildIndex) return;
            _loadingScene = null;
            NetworkObject[] sceneObjects = FindObjectsOfType<NetworkObject>().Where(o => o.Runner == null).ToArray();
            foreach (var obj in sceneObjects) Attach(obj, false);
            foreach (var obj in sceneObjects) SpawnedNow(obj);
            foreach (var peer in _peers.ToArray()) peer.Notify(callback => callback.OnSceneLoadDone(peer));
        }

        // Server: gives the object its id and runner, and its behaviours their object (and array storage when instantiated).
        private void Attach(NetworkObject obj, bool sizeArrays)
        {
            obj.Id = new NetworkId { Raw = ++_lastId };
            obj.Runner = this;
            // Its behaviours are those on it and its children, up to a nested NetworkObject.
            obj.Behaviours = obj.GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.gameObject.GetComponentInParent<NetworkObject>() == obj).ToArray();
            foreach (var behaviour in obj.Behaviours)
            {
                behaviour.Object = obj;
                behaviour.Runner = this;
                if (sizeArrays) NetworkedState.SizeArrays(behaviour);
            }
            _objects.Add(obj);
        }

        // An object spawned from inside another object's Spawned gets its own Spawned after that
        // one returns, as a remote peer would see it later (a player's controller registering back).
        private void SpawnedNow(NetworkObject obj)
        {
            _spawnQueue.Enqueue(obj);
            if (_spawning) return;
            _spawning = true;
            try
            {
                while (_spawnQueue.Count > 0)
                {
                    NetworkObject next = _spawnQueue.Dequeue();
                    foreach (var behaviour in next.Behaviours)
                    {
                        if (behaviour is INetworkRunnerCallbacks callback) AddCallbacks(callback);
                        behaviour.Spawned();
                    }
                    // Changes made up to the end of Spawned are the spawn state, not changes.
                    foreach (var behaviour in next.Behaviours) NetworkedState.Track(behaviour);
                }
            }
            finally
            {
                _spawning = false;
            }
        }

        private void Notify(Action<INetworkRunnerCallbacks> call)
        {
            foreach (var callback in _callbacks.ToArray())
            {
                if (callback is UnityEngine.Object unityObject && unityObject == null) _callbacks.Remove(callback);
                else call(callback);
            }
        }
    }
}
