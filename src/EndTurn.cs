/*
 * Colours the end-turn button on each physics tick to show the turn state, and forwards presses to
 * a shared event.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EndTurn : MonoBehaviour
{
    [SerializeField] private IntegerReference cellCount;
    [SerializeField] private IntegerReference cardCount;
    [SerializeField] private BoolReference    isLocalPlayerTurn;

    [SerializeField] private Button           endTurnButton;
    [SerializeField] private Image            endTurnBackground;

    [SerializeField] private UnityEvent       endTurnEvent;

    private void FixedUpdate()
    {
        Color newColor;

        if (isLocalPlayerTurn.Value)
        {
            // Example: 2 cells and 0 cards left gives 2, so yellow; only 0 of both gives green.
            var unfinishedActions = cellCount.Value + cardCount.Value;

            if (unfinishedActions > 0)  newColor = Color.yellow;
            else                        newColor = Color.green;
        }
        else                            newColor = Color.gray;

        if (endTurnBackground.color != newColor)
        {
            endTurnBackground.color     =   newColor;
        }
    }

    public void EndTurnPressed()
    {
        // Raises the event whatever the turn or colour.
        endTurnEvent.Invoke();
    }
}
