using Fusion;

/// <summary>
/// Networked form of a GridPosition, for RPC parameters and networked properties.
/// </summary>
public struct GridPositionFusion : INetworkStruct
{
    public int X;
    public int Y;

    public GridPositionFusion(GridPosition gp)
    {
        X = gp.x;
        Y = gp.y;
    }
}
