using System;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;
using ObjectId = MongoDB.Bson.ObjectId;

/// <summary>
/// Builds the grid of a map: one cell per position, a wall on each obstacle, and four player
/// cells outside the grid. Cell clicks go to GridCell_OnClick and wall clicks to WallCell_OnClick.
/// </summary>
public abstract class GridController : NetworkBehaviour
{
    [SerializeField] private GridCell gridCellPrefab;
    /// <summary>
    /// Carries a GridCell, so a click on a wall reports its own transform. Left empty, no wall
    /// objects are built (the game spawns networked walls itself).
    /// </summary>
    [SerializeField] private GridCell wallPrefab;
    [SerializeField] private GridCellPlayer playerCellPrefab;
    /// <summary>
    /// Size used while no map is set.
    /// </summary>
    [SerializeField] private int defaultWidth = 8;
    [SerializeField] private int defaultHeight = 8;
    [SerializeField] private int cameraPadding = 2;

    [Networked] protected int gridWidth { get; set; }
    [Networked] protected int gridHeight { get; set; }
    [Networked] protected NetworkBool gridInstantiated { get; set; }
    /// <summary>
    /// Reserved player cells, two left and two right of the grid with an empty column between,
    /// so none lies at x == width or y == height.
    /// </summary>
    [Networked, Capacity(4)] protected NetworkArray<GridPositionFusion> PlayerCells { get; }

    protected bool localGridInstantiated;
    protected bool localPlayerCellInstantiated;
    protected GridCell[,] gridCellArray = new GridCell[0, 0];
    protected GridCellPlayer[] playerReservedArray = new GridCellPlayer[0];
    private List<GridCell> walls = new List<GridCell>();

    private MapModel map;

    public event EventHandler<GridUpdateMethod> OnNewGridSet;

    protected void SetMap(MapModel newMap) => map = newMap;

    /// <summary>
    /// With no map set, an unsaved default-size map without obstacles.
    /// </summary>
    protected MapModel GetMap()
    {
        if (map == null) map = new MapModel("", "", defaultWidth, defaultHeight, new List<GridPosition>());
        return map;
    }

    public string GetId() => GetMap().id;

    public void SetMapId(string id) => GetMap().id = id;

    public void SetMapName(string mapName) => GetMap().mapName = mapName;

    public List<GridPosition> GetObstacles() => GetMap().objectPositions;

    /// <summary>
    /// Returns true only when the obstacle was not there yet.
    /// </summary>
    protected bool AddObstacle(GridPosition gp)
    {
        if (GetObstacles().Contains(gp)) return false;
        GetObstacles().Add(gp);
        return true;
    }

    /// <summary>
    /// Returns true only when the obstacle was there.
    /// </summary>
    protected bool RemoveObstacle(GridPosition gp) => GetObstacles().Remove(gp);

    /// <summary>
    /// A stored map made from the current one; a null or empty id gives it a new id.
    /// </summary>
    public Map GetTemplateMap(string id)
    {
        Map template = new Map
        {
            Id = string.IsNullOrEmpty(id) ? ObjectId.GenerateNewId() : ObjectId.Parse(id),
            MapName = GetMap().mapName,
            Width = GetMap().width,
            Height = GetMap().height,
        };
        foreach (GridPosition gp in GetObstacles())
        {
            template.ObstaclePositions.Add(new Map_ObstaclePositions { X = gp.x, Y = gp.y });
        }
        return template;
    }

    protected void InvokeNewGridEvent(GridUpdateMethod gridUpdateMethod) => OnNewGridSet?.Invoke(this, gridUpdateMethod);

    /// <summary>
    /// Replaces every built object with the current map's cells, player cells and walls, then
    /// places the camera over it. Only the state authority writes the networked grid state (the
    /// editor's grid is never spawned).
    /// </summary>
    protected void GenerateFullGrid()
    {
        MapModel currentMap = GetMap();
        DestroyGrid();

        GridPositionFusion[] playerCells = GetPlayerCellPositions(currentMap.width, currentMap.height);
        GenerateGrid(currentMap.width, currentMap.height);
        GeneratePlayerCells(playerCells);
        foreach (GridPosition gp in currentMap.objectPositions)
        {
            GenerateSingleWall(gp);
        }

        if (HasStateAuthority)
        {
            gridWidth = currentMap.width;
            gridHeight = currentMap.height;
            for (int i = 0; i < playerCells.Length; i++)
            {
                PlayerCells.Set(i, playerCells[i]);
            }
            gridInstantiated = true;
        }

        if (CameraController.Instance != null)
        {
            CameraController.Instance.PlaceCamera(currentMap.width, currentMap.height, cameraPadding, 0, 0);
        }
    }

    /// <summary>
    /// Builds the cells only (named "Cell_x_y"), indexed [x, y].
    /// </summary>
    protected void GenerateGrid(int width, int height)
    {
        gridCellArray = new GridCell[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                GridCell cell = Instantiate(gridCellPrefab, transform);
                cell.name = $"Cell_{x}_{y}";
                cell.transform.position = new GridPosition(x, y).GetWorldPosition();
                cell.InitializeGridCell(x, y);
                cell.OnClick += GridCell_OnClick;
                gridCellArray[x, y] = cell;
            }
        }
        localGridInstantiated = true;
    }

    /// <summary>
    /// Builds the reserved player cells (named "PlayerCell_i"), parallel to the given positions.
    /// </summary>
    protected void GeneratePlayerCells(GridPositionFusion[] cells)
    {
        playerReservedArray = new GridCellPlayer[cells.Length];
        for (int i = 0; i < cells.Length; i++)
        {
            GridCellPlayer cell = Instantiate(playerCellPrefab, transform);
            cell.name = $"PlayerCell_{i}";
            cell.transform.position = new GridPosition(cells[i]).GetWorldPosition();
            cell.InitializeGridCell(cells[i].X, cells[i].Y);
            playerReservedArray[i] = cell;
        }
        localPlayerCellInstantiated = true;
    }

    /// <summary>
    /// Builds one wall (named "Wall_x_y") standing on the cell.
    /// </summary>
    protected void GenerateSingleWall(GridPosition gp)
    {
        if (wallPrefab == null) return;
        GridCell wall = Instantiate(wallPrefab, transform);
        wall.name = $"Wall_{gp.x}_{gp.y}";
        wall.transform.position = gp.GetWorldPosition(GridMakerConstants.floorLevel);
        wall.InitializeGridCell(gp.x, gp.y);
        wall.OnClick += WallCell_OnClick;
        walls.Add(wall);
    }

    protected void DestroySingleWall(Transform wall)
    {
        walls.RemoveAll(w => w.transform == wall);
        Destroy(wall.gameObject);
    }

    public virtual void GridCell_OnClick(object sender, PositionAndTransform e) { }

    public virtual void WallCell_OnClick(object sender, PositionAndTransform e) { }

    private void DestroyGrid()
    {
        foreach (GridCell cell in gridCellArray)
        {
            if (cell != null) Destroy(cell.gameObject);
        }
        foreach (GridCell cell in playerReservedArray.Concat(walls))
        {
            if (cell != null) Destroy(cell.gameObject);
        }
        walls.Clear();
    }

    /// <summary>
    /// Players alternate sides: first left, second right, and so on.
    /// </summary>
    private static GridPositionFusion[] GetPlayerCellPositions(int width, int height)
    {
        int low = (height - 1) / 3;
        int high = Math.Max(height - 1 - low, low + 1);
        return new[] {
            new GridPosition(-2, low),
            new GridPosition(width + 1, high),
            new GridPosition(-2, high),
            new GridPosition(width + 1, low)
        }.Select(gp => new GridPositionFusion(gp)).ToArray();
    }
}
