using System.Collections.Generic;
using PropertyChanged;
using Realms;
using ObjectId = MongoDB.Bson.ObjectId;

/// <summary>
/// A stored map in the local realm; MapModel is its in-memory form.
/// </summary>
[Preserve(AllMembers = true)]
public class Map : RealmObject
{
    [MapTo("_id")][PrimaryKey][DoNotNotify] public ObjectId Id { get; set; }

    [MapTo("mapName")][DoNotNotify] public string MapName { get; set; }

    [MapTo("width")][DoNotNotify] public int? Width { get; set; }

    [MapTo("height")][DoNotNotify] public int? Height { get; set; }

    [MapTo("obstaclePositions")][DoNotNotify] public IList<Map_ObstaclePositions> ObstaclePositions { get; } = new List<Map_ObstaclePositions>();
}
