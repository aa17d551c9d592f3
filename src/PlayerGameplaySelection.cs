/*
 * Tracks what the local player has picked during play: whether a character or a card is selected,
 * the action in progress, and the grid positions chosen for it in order. The Select methods start
 * a fresh position list and SelectNextPosition appends to it. DeselectLast undoes one step at a
 * time, dropping the action or the whole selection once no positions remain. Several queries read
 * the current action directly and expect one to be set.
 */
using System.Collections.Generic;
using UnityEngine;

internal class PlayerGameplaySelection
{
    private enum PlayerSelectionType
    {
        None,
        Character,
        Card
    }

    private IAction currentSelectedAction;
    private PlayerSelectionType selectionType;
    /// <summary>
    /// Positions in the order they were picked; DeselectLast removes from the end.
    /// </summary>
    private List<GridPositionFusion> currentSelectedPositions;

    private GameObject currentlySelectedCharacterGameObject;
    private GridPosition currentlySelectedCharacterGridPosition;
    /// <summary>
    /// -1 when no card is selected.
    /// </summary>
    private int currentlySelectedCardIndex;

    public PlayerGameplaySelection()
    {
        currentSelectedAction = null;
        selectionType = PlayerSelectionType.None;
        currentlySelectedCardIndex = -1;
        currentlySelectedCharacterGameObject = null;
        currentlySelectedCharacterGridPosition = null;
        currentSelectedPositions = new List<GridPositionFusion>();
    }

    public void SelectCard(IAction currentSelectedAction, int selectedCardIndex)
    {
        this.currentSelectedAction = currentSelectedAction;
        selectionType = PlayerSelectionType.Card;
        currentlySelectedCardIndex = selectedCardIndex;
        currentSelectedPositions = new List<GridPositionFusion>();
    }

    /// <summary>
    /// Leaves currentSelectedAction as it is; SelectCharacterAction sets it separately.
    /// </summary>
    public void SelectCharacter(GameObject gob, GridPosition gp)
    {
        selectionType = PlayerSelectionType.Character;
        currentlySelectedCharacterGameObject = gob;
        currentlySelectedCharacterGridPosition = gp;
        currentSelectedPositions = new List<GridPositionFusion>();
    }

    public void SelectCharacterAction(IAction characterAction)
    {
        currentSelectedAction = characterAction;
    }

    public void DeselectCharacterAction()
    {
        currentSelectedAction = null;
    }

    /// <summary>
    /// Dereferences the action, so HasActionSelection should be true before calling.
    /// </summary>
    public int GetSelectionCount()
    {
        return currentSelectedAction.SelectionCount;
    }

    public int GetMandatorySelectionCount()
    {
        return 1;
    }

    /// <summary>
    /// Requires an exact match: an action with SelectionCount 3 gives false for 2 picks and for 4
    /// picks.
    /// </summary>
    public bool SufficientMandatoryPositionsSelected()
    {
        return currentSelectedAction.SelectionCount == currentSelectedPositions.Count;
    }

    public bool HasSelection()
    {
        return selectionType != PlayerSelectionType.None;
    }

    public bool HasActionSelection()
    {
        return currentSelectedAction != null;
    }

    public IAction GetCurrentAction()
    {
        return currentSelectedAction;
    }

    public GameObject GetCurrentSelectedCharacterGameObject()
    {
        return currentlySelectedCharacterGameObject;
    }

    public GridPosition GetCurrentlySelectedCharacterGridPosition()
    {
        return currentlySelectedCharacterGridPosition;
    }

    public GridPositionFusion[] GetCurrentSelectedGridPositions()
    {
        // Returns a copy, so callers cannot change the stored picks.
        return currentSelectedPositions.ToArray();
    }

    public int GetCurrentSelectedCard()
    {
        return currentlySelectedCardIndex;
    }

    public bool SelectedPositionsContains(GridPosition gp)
    {
        // List.Contains compares a freshly built instance using Equals, so the result depends on
        // how GridPositionFusion defines equality.
        return currentSelectedPositions.Contains(new GridPositionFusion(gp));
    }

    public void TotalDeselect()
    {
        currentSelectedAction = null;
        selectionType = PlayerSelectionType.None;
        currentlySelectedCardIndex = -1;
        currentlySelectedCharacterGameObject = null;
        currentSelectedPositions = new List<GridPositionFusion>();
    }

    public void DeselectLast()
    {
        // A selected character with no action is dropped entirely in one step.
        if (currentSelectedAction == null && selectionType == PlayerSelectionType.Character)
        {
            TotalDeselect();
            return;
        }

        // Type patterns take the first case matched, and a null action matches none, so nothing
        // changes.
        switch (currentSelectedAction)
        {
            case IMovementAction:
            case IAttackAction:
                // With one pick left, it is removed and the action is dropped in the same call,
                // leaving the character selected.
                if (currentSelectedPositions.Count > 0)
                {
                    currentSelectedPositions.RemoveAt(currentSelectedPositions.Count - 1);
                }


                if (currentSelectedPositions.Count == 0)
                {
                    DeselectCharacterAction();
                }

                break;
            case ISpecialAction:
                // Unlike movement and attack, the action is only dropped by a call made when the
                // list is already empty.
                if (currentSelectedPositions.Count == 0)
                {
                    DeselectCharacterAction();
                    return;
                }

                currentSelectedPositions.RemoveAt(currentSelectedPositions.Count - 1);

                break;
            case ICardAction:
                // With no picks left, the card selection itself is abandoned.
                if (currentSelectedPositions.Count == 0)
                {
                    TotalDeselect();
                    return;
                }

                currentSelectedPositions.RemoveAt(currentSelectedPositions.Count - 1);
                break;
        }
    }

    public void SelectNextPosition(GridPosition position)
    {
        // Appends without checking the count or duplicates; SufficientMandatoryPositionsSelected
        // reports when the count matches.
        currentSelectedPositions.Add(new GridPositionFusion(position));
    }
}
