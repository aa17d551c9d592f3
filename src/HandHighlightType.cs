/// <summary>
/// How a hand card is lit.
/// </summary>
public enum HandHighlightType
{
    normal
}
