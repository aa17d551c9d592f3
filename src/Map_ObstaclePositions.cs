/*
 * Realm embedded object holding one obstacle's nullable x and y coordinates.
 */
using PropertyChanged;
using Realms;

[Preserve(AllMembers = true)]
public class Map_ObstaclePositions : EmbeddedObject
{
    [MapTo("x")][DoNotNotify] public int? X { get; set; }

    [MapTo("y")][DoNotNotify] public int? Y { get; set; }

}
