using Fusion;
using UnityEngine;

/// <summary>
/// One tick of a client's input, filled by FusionClientInputs.
/// </summary>
public struct NetworkInputData : INetworkInput
{
    public Vector3 direction;
    public NetworkBool jump;
    public NetworkBool resetPos;
    public NetworkBool rightClick;
}
