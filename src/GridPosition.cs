using System;
using UnityEngine;

/// <summary>
/// A cell of the grid. Compared by value, so a fresh instance equals any other for the same cell.
/// </summary>
public class GridPosition : IEquatable<GridPosition>
{
    public int x { get; private set; }
    public int y { get; private set; }

    public GridPosition(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    public GridPosition(GridPositionFusion gpf) : this(gpf.X, gpf.Y) { }

    /// <summary>
    /// Straight-line distance between two cells, in cells.
    /// </summary>
    public static float Distance(GridPosition a, GridPosition b) => Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    /// <summary>
    /// World point of the cell: cells are border units apart and height is the world Y.
    /// </summary>
    public Vector3 GetWorldPosition(float height = 0, float border = GridMakerConstants.cellSize) => new Vector3(x * border, height, y * border);

    public bool Equals(GridPosition other) => !(other is null) && x == other.x && y == other.y;

    public override bool Equals(object obj) => Equals(obj as GridPosition);

    public override int GetHashCode() => HashCode.Combine(x, y);

    public static bool operator ==(GridPosition a, GridPosition b) => a is null ? b is null : a.Equals(b);

    public static bool operator !=(GridPosition a, GridPosition b) => !(a == b);

    public override string ToString() => $"({x}, {y})";
}
