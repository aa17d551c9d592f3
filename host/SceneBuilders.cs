// The build list: each scene's builder creates the objects the scene file would hold; and the prefabs both halves share.
using UnityEngine;
using UnityEngine.Events;

public static partial class SceneBuilders
{
    public static void RegisterAll()
    {
        RegisterMenuScenes();
        RegisterGameScenes();
        Engine.OnReset += () => { remotes.Clear(); lastRemote = null; lobbyMembers.Clear(); };
    }

    /// <summary>
    /// A grid cell (GridCell, or GridCellPlayer with its highlight and model) of the map editor or the game: the
    /// highlight materials named after the highlight, the plain material (none on a plain cell, so `screen` lists only
    /// highlighted cells and walls), a hidden hover visual, the shared hover/clicked variables, and the GameEvent a click
    /// raises (none in the editor).
    /// </summary>
    static T CellPrefab<T>(string name, Material plain, GridCellVariable mouseOver, GridCellVariable clicked, GameEvent onClick) where T : GridCell
    {
        GameObject go = Engine.CreatePrefab(name);
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = plain;
        MeshRenderer hover = Wire.PrefabChild<MeshRenderer>("MouseOver", go.transform);
        hover.sharedMaterial = new Material("MouseOver");
        hover.gameObject.SetActive(false);
        UnityEvent clickedEvent = new UnityEvent();
        if (onClick != null) clickedEvent.AddListener(onClick.Raise);
        T cell = go.AddComponent<T>()
            .Set("meshRenderer", renderer)
            .Set("mouseoverVisual", hover.gameObject)
            .Set("allyVisual", new Material("Ally"))
            .Set("enemyVisual", new Material("Enemy"))
            .Set("specialVisual", new Material("Special"))
            .Set("selectedVisual", new Material("Selected"))
            .Set("nullVisual", plain)
            .Set("currentMouseOverGridCell", mouseOver)
            .Set("clickedGridCell", clicked)
            .Set("GridCellClicked", clickedEvent);
        if (cell is GridCellPlayer)
            cell.Set("highlightVisual", Engine.CreatePrefab("Highlight", go.transform))
                .Set("model", Engine.CreatePrefab("PlayerModel", go.transform));
        return cell;
    }
}
