using System;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

/// <summary>
/// Networked occupancy of the map: one node per grid cell (index x + y * width) and one node per
/// reserved player cell outside the grid. Nodes hold the occupant kind and the NetworkId of its
/// object, from which the component references are looked up. Changes happen on the state
/// authority.
/// </summary>
public class PathfindingController : NetworkBehaviour
{
    /// <summary>
    /// Component references of the character on a cell; every member is null on an empty cell.
    /// </summary>
    public class UnitReferences
    {
        public ICharacter CharacterReference;
        public IFactionSystem FactionSystemReference;
        public IBuffSystem BuffSystemReference;
        public IHealthSystem HealthSystemReference;
        public IStaminaSystem StaminaSystem;
        public WelbevexCharacterController WelbevexCharacterController;
        public GameObject GameObject;
    }

    /// <summary>
    /// References of the player controller on a player cell; null members when there is none.
    /// </summary>
    public class PlayerReferences
    {
        public NetworkObject NetworkObjectReference;
        public FusionGameplayPlayerController FusionGameplayPlayerController;
    }

    /// <summary>
    /// Largest map the node array holds (32 by 32 cells).
    /// </summary>
    private const int MAX_GRID_CELLS = 1024;

    public static PathfindingController Instance { get; private set; }

    /// <summary>
    /// Raised before a character's stored position changes, with the character and its target.
    /// </summary>
    public event EventHandler<PathfindingCharacterMoveEventArgs> OnCharacterMoveResolve;

    [Networked] private int MapWidth { get; set; }
    [Networked] private int MapHeight { get; set; }
    [Networked, Capacity(MAX_GRID_CELLS)] private NetworkArray<PathNodeFusion> GridNodes { get; }
    [Networked, Capacity(4)] private NetworkArray<PathNodeFusion> PlayerNodes { get; }

    private void Awake()
    {
        // Set before any object of the scene is spawned, so the grid controller can call Setup from
        // its Spawned whatever the scene order. Only one instance is kept.
        if (Instance != null)
        {
            Debug.Log("More that one PathfindingController");
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// Empties the grid for a map and marks its walls; player cells are kept.
    /// </summary>
    public void Setup(MapModel map)
    {
        if (map.width * map.height > GridNodes.Length)
        {
            Debug.LogError($"Map {map.width}x{map.height} is larger than the pathfinding grid ({GridNodes.Length} cells)");
            return;
        }

        MapWidth = map.width;
        MapHeight = map.height;
        for (int y = 0; y < MapHeight; y++)
        {
            for (int x = 0; x < MapWidth; x++)
            {
                SetNode(new GridPosition(x, y), Occupant.None, default);
            }
        }

        // Walls block the grid at once; WallSpawnOnGrid later adds their objects.
        foreach (GridPosition wall in map.objectPositions)
        {
            if (IsWithinMapBounds(wall))
            {
                SetNode(wall, Occupant.Wall, default);
            }
        }
    }

    #region Occupancy

    public void CharacterInitialSpawnOnGrid(GridPosition gp, NetworkId id)
    {
        SpawnOnGrid(gp, Occupant.Character, id);
    }

    public void WallSpawnOnGrid(GridPosition gp, NetworkId id)
    {
        SpawnOnGrid(gp, Occupant.Wall, id);
    }

    /// <summary>
    /// Puts a player controller on its reserved cell: the node already at that cell, else the first
    /// empty one.
    /// </summary>
    public void PlayerSpawnOnGrid(GridPosition gp, NetworkId id)
    {
        int slot = FindPlayerNode(gp);
        for (int i = 0; slot == -1 && i < PlayerNodes.Length; i++)
        {
            if (PlayerNodes[i].Occupant == Occupant.None)
            {
                slot = i;
            }
        }

        if (slot == -1)
        {
            Debug.LogError($"No free player cell left for the player on {gp}");
            return;
        }

        PlayerNodes.Set(slot, new PathNodeFusion { GridPositionFusion = new GridPositionFusion(gp), Occupant = Occupant.Player, OccupantObjectReference = id });
    }

    public void CharacterDespawnOnGrid(GridPosition gp)
    {
        if (GetOccupantOnGridPrimitive(gp) != Occupant.Character)
        {
            Debug.LogError($"No character to despawn on {gp}");
            return;
        }
        SetNode(gp, Occupant.None, default);
    }

    /// <summary>
    /// Swaps what two cells hold. Callers then store each character's new position.
    /// </summary>
    public void CharacterSwapOnGrid(GridPosition a, GridPosition b)
    {
        if (!IsWithinMapBounds(a) || !IsWithinMapBounds(b))
        {
            Debug.LogError($"Cannot swap {a} and {b}: not in map bounds");
            return;
        }

        RaiseMove(a, b);
        RaiseMove(b, a);

        PathNodeFusion nodeA = GridNodes[GetIndex(a)];
        PathNodeFusion nodeB = GridNodes[GetIndex(b)];
        SetNode(a, nodeB.Occupant, nodeB.OccupantObjectReference);
        SetNode(b, nodeA.Occupant, nodeA.OccupantObjectReference);
    }

    /// <summary>
    /// Moves the character on 'from' to the free cell 'to'. OnCharacterMoveResolve is raised first,
    /// while the character still stores its old position; the caller then stores the new one.
    /// </summary>
    public void CharacterMoveOnGrid(GridPosition from, GridPosition to)
    {
        if (GetOccupantOnGridPrimitive(from) != Occupant.Character || !IsWithinMapBounds(to) || IsOccupiedPrimitive(to))
        {
            Debug.LogError($"Cannot move a character from {from} to {to}");
            return;
        }

        RaiseMove(from, to);

        NetworkId id = GridNodes[GetIndex(from)].OccupantObjectReference;
        SetNode(from, Occupant.None, default);
        SetNode(to, Occupant.Character, id);
    }

    private void SpawnOnGrid(GridPosition gp, Occupant occupant, NetworkId id)
    {
        if (!IsWithinMapBounds(gp))
        {
            Debug.LogError($"Cannot place {occupant} on {gp}: not in map bounds");
            return;
        }
        SetNode(gp, occupant, id);
    }

    private void RaiseMove(GridPosition from, GridPosition to)
    {
        ICharacter character = GetCharacterReferenceOnGridPositionPrimitive(from).CharacterReference;
        if (character != null)
        {
            OnCharacterMoveResolve?.Invoke(this, new PathfindingCharacterMoveEventArgs(character, to));
        }
    }

    #endregion

    #region Queries

    public bool IsWithinMapBounds(GridPosition gp)
    {
        return gp.x >= 0 && gp.y >= 0 && gp.x < MapWidth && gp.y < MapHeight;
    }

    /// <summary>
    /// True for a character, a wall or a player on the cell.
    /// </summary>
    public bool IsOccupiedPrimitive(GridPosition gp)
    {
        return GetOccupantOnGridPrimitive(gp) != Occupant.None;
    }

    /// <summary>
    /// Occupant of a grid cell, or of a reserved player cell outside the grid.
    /// </summary>
    public Occupant GetOccupantOnGridPrimitive(GridPosition gp)
    {
        if (IsWithinMapBounds(gp))
        {
            return GridNodes[GetIndex(gp)].Occupant;
        }

        int slot = FindPlayerNode(gp);
        return slot == -1 ? Occupant.None : PlayerNodes[slot].Occupant;
    }

    public List<GridPosition> FindAllUnoccupiedCellsPrimitive()
    {
        return FindAllOnGrid(Occupant.None);
    }

    public List<GridPosition> FindAllCharactersPrimitive()
    {
        return FindAllOnGrid(Occupant.Character);
    }

    /// <summary>
    /// Characters at GridPosition.Distance &lt;= range from center, the center itself excluded.
    /// </summary>
    public List<GridPosition> FindAllCharactersPrimitive(GridPosition center, int range)
    {
        List<GridPosition> inRange = new List<GridPosition>();
        foreach (GridPosition gp in FindAllCharactersPrimitive())
        {
            if (gp != center && GridPosition.Distance(center, gp) <= range)
            {
                inRange.Add(gp);
            }
        }
        return inRange;
    }

    public List<GridPosition> FindAllPlayersPrimitive()
    {
        List<GridPosition> players = new List<GridPosition>();
        foreach (PathNodeFusion node in PlayerNodes)
        {
            if (node.Occupant == Occupant.Player)
            {
                players.Add(new GridPosition(node.GridPositionFusion));
            }
        }
        return players;
    }

    /// <summary>
    /// One node per player slot; Occupant.None marks an empty slot.
    /// </summary>
    public NetworkArray<PathNodeFusion> GetPlayerNodeList()
    {
        return PlayerNodes;
    }

    public UnitReferences GetCharacterReferenceOnGridPositionPrimitive(GridPosition gp)
    {
        UnitReferences references = new UnitReferences();
        if (GetOccupantOnGridPrimitive(gp) != Occupant.Character)
        {
            return references;
        }

        if (!Runner.TryFindObject(GridNodes[GetIndex(gp)].OccupantObjectReference, out NetworkObject networkObject) || networkObject == null)
        {
            return references;
        }

        WelbevexCharacterController controller = networkObject.GetComponent<WelbevexCharacterController>();
        references.GameObject = networkObject.gameObject;
        if (controller != null)
        {
            references.CharacterReference = controller;
            references.FactionSystemReference = controller;
            references.BuffSystemReference = controller;
            references.HealthSystemReference = controller;
            references.StaminaSystem = controller;
            references.WelbevexCharacterController = controller;
        }
        return references;
    }

    /// <summary>
    /// References for each position, in the same order.
    /// </summary>
    public UnitReferences[] GetAllCharacterReferenceOnGridPositionsPrimitive(GridPosition[] gps)
    {
        UnitReferences[] references = new UnitReferences[gps.Length];
        for (int i = 0; i < gps.Length; i++)
        {
            references[i] = GetCharacterReferenceOnGridPositionPrimitive(gps[i]);
        }
        return references;
    }

    public PlayerReferences GetPlayerReferencesOnGridPositionPrimitive(GridPosition gp)
    {
        PlayerReferences references = new PlayerReferences();
        int slot = FindPlayerNode(gp);
        if (slot == -1 || PlayerNodes[slot].Occupant != Occupant.Player)
        {
            return references;
        }

        if (Runner.TryFindObject(PlayerNodes[slot].OccupantObjectReference, out NetworkObject networkObject) && networkObject != null)
        {
            references.NetworkObjectReference = networkObject;
            references.FusionGameplayPlayerController = networkObject.GetComponent<FusionGameplayPlayerController>();
        }
        return references;
    }

    #endregion

    #region Movement

    /// <summary>
    /// Shortest 4-neighbour walk from start to target over free cells in the map, without start and
    /// ending on target; null when the target cannot be reached.
    /// </summary>
    public List<GridPosition> FindPath(GridPosition start, GridPosition target)
    {
        Dictionary<GridPosition, GridPosition> cameFrom = SearchFreeCells(start, int.MaxValue);
        if (target == start || !cameFrom.ContainsKey(target))
        {
            return null;
        }

        List<GridPosition> path = new List<GridPosition>();
        for (GridPosition step = target; step != start; step = cameFrom[step])
        {
            path.Insert(0, step);
        }
        return path;
    }

    /// <summary>
    /// Free cells reachable from start by a walk of at most range steps, start excluded.
    /// </summary>
    public List<GridPosition> FindAllReachableCellsPrimitive(GridPosition start, int range)
    {
        List<GridPosition> reachable = new List<GridPosition>(SearchFreeCells(start, range).Keys);
        reachable.Remove(start);
        return reachable;
    }

    // Breadth-first search from start; maps each reached cell to the cell it was reached from.
    private Dictionary<GridPosition, GridPosition> SearchFreeCells(GridPosition start, int range)
    {
        Dictionary<GridPosition, GridPosition> cameFrom = new Dictionary<GridPosition, GridPosition> { [start] = start };
        Dictionary<GridPosition, int> steps = new Dictionary<GridPosition, int> { [start] = 0 };
        Queue<GridPosition> frontier = new Queue<GridPosition>();
        frontier.Enqueue(start);

        while (frontier.Count > 0)
        {
            GridPosition current = frontier.Dequeue();
            if (steps[current] >= range)
            {
                continue;
            }

            GridPosition[] neighbours =
            {
                new GridPosition(current.x + 1, current.y),
                new GridPosition(current.x - 1, current.y),
                new GridPosition(current.x, current.y + 1),
                new GridPosition(current.x, current.y - 1)
            };
            foreach (GridPosition next in neighbours)
            {
                if (cameFrom.ContainsKey(next) || !IsWithinMapBounds(next) || IsOccupiedPrimitive(next))
                {
                    continue;
                }
                cameFrom[next] = current;
                steps[next] = steps[current] + 1;
                frontier.Enqueue(next);
            }
        }
        return cameFrom;
    }

    #endregion

    private int GetIndex(GridPosition gp)
    {
        return gp.x + gp.y * MapWidth;
    }

    private void SetNode(GridPosition gp, Occupant occupant, NetworkId id)
    {
        GridNodes.Set(GetIndex(gp), new PathNodeFusion { GridPositionFusion = new GridPositionFusion(gp), Occupant = occupant, OccupantObjectReference = id });
    }

    private List<GridPosition> FindAllOnGrid(Occupant occupant)
    {
        List<GridPosition> found = new List<GridPosition>();
        for (int y = 0; y < MapHeight; y++)
        {
            for (int x = 0; x < MapWidth; x++)
            {
                GridPosition gp = new GridPosition(x, y);
                if (GridNodes[GetIndex(gp)].Occupant == occupant)
                {
                    found.Add(gp);
                }
            }
        }
        return found;
    }

    // Index of the player node standing for that cell, or -1.
    private int FindPlayerNode(GridPosition gp)
    {
        for (int i = 0; i < PlayerNodes.Length; i++)
        {
            if (PlayerNodes[i].Occupant != Occupant.None && new GridPosition(PlayerNodes[i].GridPositionFusion) == gp)
            {
                return i;
            }
        }
        return -1;
    }
}
