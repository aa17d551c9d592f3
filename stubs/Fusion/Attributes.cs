// Stand-in for Photon Fusion (attributes): markers read by the stand-in runner; RPC methods run as plain calls.
using System;

namespace Fusion
{
    /// <summary>A property kept in networked state; OnChanged names a static method taking Changed&lt;T&gt;.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class NetworkedAttribute : Attribute
    {
        public string OnChanged { get; set; }
    }

    /// <summary>Length of a networked NetworkArray (or NetworkString) property.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class CapacityAttribute : Attribute
    {
        public int Length { get; }
        public CapacityAttribute(int length) { Length = length; }
    }

    [Flags]
    public enum RpcSources { StateAuthority = 1, InputAuthority = 2, All = 7 }

    [Flags]
    public enum RpcTargets { StateAuthority = 1, InputAuthority = 2, Proxies = 4, All = 7 }

    /// <summary>Marks a remote procedure call; here its body simply runs once, in this process.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RpcAttribute : Attribute
    {
        public bool InvokeResim { get; set; }

        public RpcAttribute(RpcSources sources, RpcTargets targets) { }
    }

    /// <summary>Marks the parameter naming the one player an RPC is sent to.</summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    public class RpcTargetAttribute : Attribute { }
}
