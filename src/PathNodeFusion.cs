using Fusion;

/// <summary>
/// Networked occupancy of one cell: what stands there and its network object.
/// </summary>
public struct PathNodeFusion : INetworkStruct
{
    public GridPositionFusion GridPositionFusion;
    public Occupant Occupant;
    public NetworkId OccupantObjectReference;
}
