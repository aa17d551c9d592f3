/// <summary>
/// Pairs a hand slot index with the highlight kind for that slot; both values are set in the
/// constructor and are read-only from outside.
/// </summary>
public struct HandHighlight
{
    public int              HandIndex           { get; private set; }
    public HandHighlightType HandHighlightType   { get; private set; }

    public HandHighlight(int handIndex, HandHighlightType handHighlightType)
    {
        HandIndex           =   handIndex;
        HandHighlightType   =   handHighlightType;
    }
}
