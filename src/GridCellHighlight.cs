/// <summary>
/// Pairs a grid position with the kind of highlight to show there; both values are set in the
/// constructor and are read-only from outside.
/// </summary>
public struct GridCellHighlight
{
    public GridPosition GridPosition
    {
        get; private set;
    }

    public GridHighlightType HighlightType
    {
        get; private set;
    }

    public GridCellHighlight(GridPosition position, GridHighlightType highlightType)
    {
        GridPosition = position;
        HighlightType = highlightType;
    }
}
