using System.Collections.Generic;
using System.Linq;

/// <summary>
/// In-memory map: id ("" while not stored), name, size in cells and obstacle (wall) cells.
/// </summary>
public class MapModel
{
    public string id;
    public string mapName;
    public int width;
    public int height;
    public List<GridPosition> objectPositions;

    public MapModel(string id, string mapName, int width, int height, List<GridPosition> obstacles)
    {
        this.id = id;
        this.mapName = mapName;
        this.width = width;
        this.height = height;
        objectPositions = obstacles;
    }

    public void setObstacles(List<GridPosition> obstacles) => objectPositions = obstacles;

    /// <summary>
    /// Stored positions that lack a coordinate are skipped; a missing size counts as 0.
    /// </summary>
    public static MapModel FromGridMap(Map map) =>
        new MapModel(
            map.Id.ToString(),
            map.MapName ?? "",
            map.Width ?? 0,
            map.Height ?? 0,
            map.ObstaclePositions
                .Where(p => p.X.HasValue && p.Y.HasValue)
                .Select(p => new GridPosition(p.X.Value, p.Y.Value))
                .ToList()
        );
}
