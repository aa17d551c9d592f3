// Stand-in for Photon Fusion (session types): start arguments and results, sessions, callbacks interface, Log.
using System;
using System.Collections.Generic;
using Fusion.Photon.Realtime;
using Fusion.Sockets;
using UnityEngine;

namespace Fusion
{
    /// <summary>
    /// Only three modes exist in this stub; Fusion's GameMode also has Single, Shared and
    /// AutoHostOrClient.
    /// </summary>
    public enum GameMode { Server, Host, Client }

    public enum ShutdownReason { Ok, Error, GameNotFound, ServerInRoom, DisconnectedByPluginLogic }

    public enum SessionLobby { ClientServer, Custom }

    public class StartGameArgs
    {
        public GameMode GameMode;
        public string SessionName;
        public Dictionary<string, SessionProperty> SessionProperties;
        /// <summary>Build index of the network scene (Host/Server).</summary>
        public int? Scene;
        public NetworkSceneManagerDefault SceneManager;
        public bool DisableClientSessionCreation;
        public NetAddress? Address;
        public NetAddress? CustomPublicAddress;
        public string CustomLobbyName;
        public AppSettings CustomPhotonAppSettings;
    }

    public class StartGameResult
    {
        public bool Ok { get; internal set; }
        public ShutdownReason ShutdownReason { get; internal set; }
    }

    /// <summary>A session property value: an int.</summary>
    public class SessionProperty
    {
        private object PropertyValue { get; set; }

        /// <summary>
        /// Only ints convert to a SessionProperty here, unlike Fusion, which also takes bool and
        /// string values.
        /// </summary>
        public static implicit operator SessionProperty(int value) => new SessionProperty { PropertyValue = value };
        public override bool Equals(object obj) => obj is SessionProperty other && Equals(PropertyValue, other.PropertyValue);
        public override int GetHashCode() => PropertyValue?.GetHashCode() ?? 0;
        public override string ToString() => PropertyValue?.ToString() ?? "";
    }

    /// <summary>A running session of this process.</summary>
    public class SessionInfo
    {
        internal SessionInfo(string name, Dictionary<string, SessionProperty> properties)
        {
            Name = name;
            Properties = new Dictionary<string, SessionProperty>(properties ?? new Dictionary<string, SessionProperty>());
        }

        public string Name { get; }
        /// <summary>
        /// Internal in this stub, while Fusion exposes SessionInfo.Properties publicly.
        /// </summary>
        internal IReadOnlyDictionary<string, SessionProperty> Properties { get; }
    }

    /// <summary>Scene manager component named by StartGameArgs; the runner loads its scenes through SceneManager.LoadScene.</summary>
    public class NetworkSceneManagerDefault : MonoBehaviour { }

    public static class NetworkRunnerCallbackArgs
    {
        public class ConnectRequest { }
    }

    public struct SimulationMessagePtr { }

    public class HostMigrationToken { }

    /// <summary>Runner events; implemented by the project's behaviours and added with NetworkRunner.AddCallbacks.</summary>
    public interface INetworkRunnerCallbacks
    {
        void OnPlayerJoined(NetworkRunner runner, PlayerRef player);
        void OnPlayerLeft(NetworkRunner runner, PlayerRef player);
        void OnInput(NetworkRunner runner, NetworkInput input);
        void OnInputMissing(NetworkRunner runner, PlayerRef player, NetworkInput input);
        void OnShutdown(NetworkRunner runner, ShutdownReason shutdownReason);
        void OnConnectedToServer(NetworkRunner runner);
        void OnDisconnectedFromServer(NetworkRunner runner);
        void OnConnectRequest(NetworkRunner runner, NetworkRunnerCallbackArgs.ConnectRequest request, byte[] token);
        void OnConnectFailed(NetworkRunner runner, NetAddress remoteAddress, NetConnectFailedReason reason);
        void OnUserSimulationMessage(NetworkRunner runner, SimulationMessagePtr message);
        void OnSessionListUpdated(NetworkRunner runner, List<SessionInfo> sessionList);
        void OnCustomAuthenticationResponse(NetworkRunner runner, Dictionary<string, object> data);
        void OnHostMigration(NetworkRunner runner, HostMigrationToken hostMigrationToken);
        void OnReliableDataReceived(NetworkRunner runner, PlayerRef player, ArraySegment<byte> data);
        void OnSceneLoadDone(NetworkRunner runner);
        void OnSceneLoadStart(NetworkRunner runner);
    }

    /// <summary>The network layer's log, written to the engine's Debug log.</summary>
    public static class Log
    {
        public static void Debug(object message) => UnityEngine.Debug.Log(message);
        public static void Warn(object message) => UnityEngine.Debug.LogWarning(message);
    }
}
