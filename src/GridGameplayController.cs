/*
 * Shows and clears highlights on grid cells and on player cells that lie outside the grid bounds,
 * and builds the grid on the state authority. Spawned rebuilds local grid objects for late
 * joiners, claims the singleton, and on the authority either generates the grid at once or leaves
 * it to FixedUpdateNetwork, which waits for the Mongo map list and builds the map chosen in the
 * lobby. After generation, the map is passed to PathfindingController. Highlighted cells are
 * tracked in one list, so they can be hidden together later.
 */
using Fusion;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Realms;

public class GridGameplayController : GridController
{
    public static GridGameplayController Instance { get; private set; }
    [SerializeField]
    bool waitForMongo = false;

    /// <summary>
    /// Index x of this array corresponds to playerReservedArray[x], and both cell lookups below
    /// depend on that pairing.
    /// </summary>
    public GridPosition[] GetReservedPlayerPositions {
        get
        {
            return PlayerCells.Select(gpf => new GridPosition(gpf)).ToArray();
        }
    }

    public GridPosition[] ReservedWallPositions
    {
        get
        {
            return GetMap().objectPositions.ToArray();
        }
    }

    /// <summary>
    /// Created in Spawned, so highlight methods must not run before it.
    /// </summary>
    private List<GridCell> currentlySelectedCells;

    private List<Map> listMaps;

    /// <summary>
    /// Clears every current highlight first, whereas ShowValidCells adds to whatever is already
    /// shown.
    /// </summary>
    public void RedrawCellHighlights(GridCellHighlight[] cellHighlights)
    {
        foreach (GridCell gridCell in currentlySelectedCells)
        {
            gridCell.HideGridVisual();
        }
        currentlySelectedCells = new List<GridCell>();

        foreach (GridCellHighlight x in cellHighlights)
        {
            ShowSingleCell(x.GridPosition, x.HighlightType);
        }
    }

    /// <summary>
    /// A position that is already highlighted logs an error and keeps its first highlight type.
    /// </summary>
    public void ShowValidCells(GridPosition[] positions, GridHighlightType highlight)
    {
        foreach (var x in positions)
        {
            ShowSingleCell(x, highlight);
        }
    }

    public void HideAllHighlightedCells()
    {
        foreach (GridCell gridCell in currentlySelectedCells)
        {
            gridCell.HideGridVisual();
        }

        currentlySelectedCells = new List<GridCell>();
    }

    /// <summary>
    /// In-bounds positions index gridCellArray directly; out-of-bounds ones are matched against
    /// player positions, e.g. (-1, 2) on an 8-wide grid is searched among player cells. No match
    /// logs an error and highlights nothing.
    /// </summary>
    private void ShowSingleCell(GridPosition gridPosition, GridHighlightType highlightType)
    {
        GridCell gridCell = null;

        if (IsOutOfBounds(gridPosition))
        {
            for (int x = 0; x < GetReservedPlayerPositions.Length; x++)
            {
                if (GetReservedPlayerPositions[x] == gridPosition)
                {
                    gridCell = playerReservedArray[x];
                    break;
                }
            }
        }
        else
        {
            gridCell = gridCellArray[gridPosition.x, gridPosition.y];
        }

        if (gridCell == null)
        {
            Debug.LogError($"Specified gridPosition not present on the generated grid (including player cells): ({gridPosition.x},{gridPosition.y})");
        }
        else if (currentlySelectedCells.Contains(gridCell))
        {
            Debug.LogError($"Cell already selected, same cell should not be able to be highlighted/selected twice: ({gridPosition.x},{gridPosition.y})");
        }
        else
        {
            currentlySelectedCells.Add(gridCell);
            gridCell.ShowGridVisual(highlightType);
        }
    }

    public override void Spawned()
    {
        base.Spawned();
        // When the grid already exists but this instance has no local cell objects (a late join),
        // rebuilds them from gridWidth, gridHeight and PlayerCells.
        if (gridInstantiated && !localGridInstantiated)
        {
            Debug.Log("Local Grid Generation (Late Join)");
            GenerateGrid(gridWidth, gridHeight);
        }

        if (gridInstantiated && !localPlayerCellInstantiated)
        {
            Debug.Log("Local Player Cell Generation (Late Join)");
            GeneratePlayerCells(PlayerCells.ToArray());
        }

        // A duplicate destroys itself after the late-join rebuild has already run, and never
        // creates its selection list.
        if (Instance != null)
        {
            Debug.Log("More that one GridGameplayController");
            Destroy(gameObject);
            return;
        }
        Instance = this;

        currentlySelectedCells = new List<GridCell>();

        if (!HasStateAuthority) return;

        // With waitForMongo set, generation is deferred until FixedUpdateNetwork sees maps.
        if (!waitForMongo)
        {
            GenerateFullGrid();
            PathfindingController.Instance.Setup(GetMap());
        }
    }

    public override void FixedUpdateNetwork()
    {
        base.FixedUpdateNetwork();
        if (HasStateAuthority)
        {
            if (waitForMongo)
            {
                // Once GenerateFullGridFromLobby assigns listMaps, this condition fails, so it is
                // attempted only once.
                if (MongoMapApi.Instance.GetMaps() != null && listMaps == null) GenerateFullGridFromLobby();
            }
        }
    }

    private void GenerateFullGridFromLobby()
    {
        try
        {
            // The lobby's MAP value is compared with each map's Id as a string, and the first
            // match is used. Any exception is logged only as "Exception".
            String id = LobbyRepository.Instance.GetLobby().Data[LobbyDataObjectKey.MAP].Value;

            listMaps = MongoMapApi.Instance.GetMaps();
            List<Map> thisMap = listMaps.Where(map => map.Id.ToString() == id).ToList();

            SetMap(MapModel.FromGridMap(thisMap[0]));
            GenerateFullGrid();
            PathfindingController.Instance.Setup(GetMap());
        }
        catch (Exception)
        {
            Debug.Log("Exception");
        }

    }

    public override void WallCell_OnClick(object sender, PositionAndTransform e)
    {
    }
    public override void GridCell_OnClick(object sender, PositionAndTransform e)
    {
    }

    /* --- UTILS --- */

    private bool IsOutOfBounds(GridPosition gp)
    {
        // Valid x runs from 0 to gridWidth - 1, so on an 8-wide grid x = 8 is out of bounds.
        if (gp.x < 0 || gp.x >= gridWidth)
        {
            return true;
        }
        if (gp.y < 0 || gp.y >= gridHeight)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Resolves only player cells; an in-bounds position returns null even though a grid cell
    /// exists there.
    /// </summary>
    public GridCell GetPlayerGridCell(GridPosition gp)
    {

        GridPosition[] playerGridPositions = GetReservedPlayerPositions;
        if (IsOutOfBounds(gp))
        {
            for (int x = 0; x < playerGridPositions.Length; x++)
            {
                if (playerGridPositions[x] == gp)
                {
                    return playerReservedArray[x];
                }
            }
        }
        return null;
    }
}
