using System;

/// <summary>
/// Payload of GridController.OnNewGridSet: the map now shown and why it was set.
/// </summary>
public class GridUpdateMethod : EventArgs
{
    public MapModel grid { get; set; }
    public UpdateMethod updateMethod { get; set; }

    public GridUpdateMethod(MapModel grid, UpdateMethod updateMethod)
    {
        this.grid = grid;
        this.updateMethod = updateMethod;
    }
}
