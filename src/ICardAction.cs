using System.Collections.Generic;
using Fusion;

/// <summary>
/// A card in the hand. Setup binds the owning player controller before use; Invoke runs the
/// card's effect on the server.
/// </summary>
public interface ICardAction : IAction
{
    /// <summary>
    /// 0 marks an empty hand slot.
    /// </summary>
    int CardId { get; }

    void Setup(FusionGameplayPlayerController playerController);
    void Invoke(PlayerRef sender, GridPosition[] targetPositions);

    /// <summary>
    /// The card of an empty hand slot: CardId 0, no targets, and it does nothing.
    /// </summary>
    static ICardAction GetBlank()
    {
        return new BlankCard();
    }

    private class BlankCard : ICardAction
    {
        public int CardId => 0;
        public int SelectionCount => 0;
        public int MandatorySelectionCount => 0;
        public string ActionName => "Blank";
        public int StaminaCost => 0;
        public GridHighlightType MainHighlight => GridHighlightType.Null;

        public void Setup(FusionGameplayPlayerController playerController)
        {
        }

        public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
        {
            return new List<GridPosition>();
        }

        // An empty slot is never a playable card.
        public bool ValidateAction(GridPosition[] targetPositions)
        {
            return false;
        }

        public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
        {
        }
    }
}
