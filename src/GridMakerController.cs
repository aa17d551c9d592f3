/*
 * Provides the singleton grid editor built on GridController. SetMapModel replaces the map,
 * rebuilds the whole grid and raises the new-grid event with the update method, which lets the UI
 * resync. Clicking an empty cell adds an obstacle and spawns a wall there; clicking a wall removes
 * it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Fusion;

public class GridMakerController : GridController
{
    public static GridMakerController Instance { get; private set; }

    private void Awake()
    {
        if (Instance != null) {
            Debug.Log("More that one UnitActionSystem");
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }
    
    public void SetMapModel(MapModel newMapModel, UpdateMethod updateMethod) {
        // A resize keeps only the obstacles inside the new bounds. At width 3, x values 0 to 2
        // stay and an obstacle at (3,1) is dropped.
        if (updateMethod == UpdateMethod.GENERATE) {
            Debug.Log("Updating here");
            List<GridPosition> filteredList = new List<GridPosition>();
            foreach (GridPosition gp in GetObstacles()) {
                Debug.Log(gp.ToString() + ":: " + newMapModel.width.ToString());
                if (gp.x < newMapModel.width && gp.y < newMapModel.height) {
                    filteredList.Add(gp);
                }
            }

            newMapModel.setObstacles(filteredList);
            Debug.Log(newMapModel.objectPositions.Count());
        }
        // The event fires after SetMap and GenerateFullGrid, so listeners see the new grid.
        GridUpdateMethod gridMethod = new GridUpdateMethod(newMapModel, updateMethod);
        SetMap(newMapModel);
        GenerateFullGrid();
        InvokeNewGridEvent(gridMethod);

    }

    public override void GridCell_OnClick(object sender, PositionAndTransform e)
    {

        // A wall is spawned only when AddObstacle reports the position was newly added, which
        // prevents duplicate walls.
        if (AddObstacle(e.gridPosition))
            GenerateSingleWall(e.gridPosition);

            
    }

    public override void WallCell_OnClick(object sender, PositionAndTransform e)
    {
        if (RemoveObstacle(e.gridPosition))
            DestroySingleWall(e.transform);
    }
}
