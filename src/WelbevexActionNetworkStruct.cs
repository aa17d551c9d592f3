/*
 * Carries one ActionKeys value in a fixed four-byte layout usable as a Fusion network struct.
 */
using System.Runtime.InteropServices;
using UnityEngine;
using Fusion;


[StructLayout(LayoutKind.Explicit, Size = 4)]
public struct WelbevexActionNetworkStruct : INetworkStruct
{
    [FieldOffset(0)]
    public ActionKeys action;

    public WelbevexActionNetworkStruct(ActionKeys ak)
    {
        action = ak;
    }
}
