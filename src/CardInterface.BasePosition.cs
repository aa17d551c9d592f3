using UnityEngine;

public partial class CardInterface
{
    /// <summary>
    /// Resting position of the card, set by SetCardData. Update offsets it for hover and selection.
    /// </summary>
    private Vector3 basePosition;
}
