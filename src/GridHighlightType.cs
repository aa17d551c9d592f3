/// <summary>
/// How a grid cell is lit. Null is the plain cell.
/// </summary>
public enum GridHighlightType
{
    Null,
    Ally,
    Enemy,
    Special,
    Selected
}
