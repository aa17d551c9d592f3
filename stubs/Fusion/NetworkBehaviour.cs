// Stand-in for Photon Fusion (behaviours): SimulationBehaviour, NetworkBehaviour and NetworkObject as plain engine components.
using UnityEngine;

namespace Fusion
{
    /// <summary>A behaviour the runner drives: FixedUpdateNetwork each tick, Render each frame.</summary>
    public class SimulationBehaviour : MonoBehaviour
    {
        public NetworkRunner Runner { get; internal set; }

        public virtual void FixedUpdateNetwork() { }
        public virtual void Render() { }
    }

    /// <summary>
    /// A behaviour with networked state. [Networked] properties stay plain auto-properties; the
    /// runner sizes NetworkArray properties from [Capacity] and raises OnChanged callbacks.
    /// </summary>
    public class NetworkBehaviour : SimulationBehaviour
    {
        public NetworkObject Object { get; internal set; }
        public bool HasStateAuthority => Object != null && Object.HasStateAuthority;
        public bool HasInputAuthority => Object != null && Object.HasInputAuthority;

        internal NetworkedState State;

        protected NetworkBehaviour()
        {
            // Arrays get storage at once, so a behaviour used without a runner (map editor) works too.
            NetworkedState.SizeArrays(this);
        }

        public virtual void Spawned() { }
    }

    /// <summary>Identity and authority of a spawned object; its NetworkBehaviours are on it and its children.</summary>
    public class NetworkObject : MonoBehaviour
    {
        public NetworkId Id { get; internal set; }
        public NetworkRunner Runner { get; internal set; }
        public PlayerRef InputAuthority { get; internal set; }

        /// <summary>One process runs the whole simulation, so the running server holds every object's state.</summary>
        public bool HasStateAuthority => Runner != null && Runner.IsServer;
        public bool HasInputAuthority => Runner != null && InputAuthority.IsValid && InputAuthority == Runner.LocalPlayer;

        internal NetworkBehaviour[] Behaviours = new NetworkBehaviour[0];
    }
}
