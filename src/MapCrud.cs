using System;

/// <summary>
/// Payload of MongoMapApi.OnRefresh: the write that was made and the id of its map.
/// </summary>
public class MapCrud : EventArgs
{
    public Action action { get; set; }
    public string mapId { get; set; }

    public MapCrud(Action action, string mapId)
    {
        this.action = action;
        this.mapId = mapId;
    }
}
