/*
 * Draws two cards for the player when played. It needs no target cells and passes any validation.
 * After the draws it queues a one-second pause on MainGameplayController's sequential animation
 * queue.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_SleightOfHand : ICardAction
{
    private static readonly int card_id = 10005;
    private static readonly int card_cost = 1;
    private FusionGameplayPlayerController playerController;
    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 0;
    public int MandatorySelectionCount => 0;

    public string ActionName => "PlayCard_SleightOfHand";

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        return new List<GridPosition>();
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Both draws go through the controller stored by Setup, so Setup must have run first.
        playerController.DrawCard();
        playerController.DrawCard();
        

        // The queued coroutine only waits, which gives the play one second on the shared animation
        // queue.
        MainGameplayController.Instance.EnqueueSequentialAnimation(SleightOfHand());
    }

    IEnumerator SleightOfHand()
    {
        yield return new WaitForSeconds(1f);
    }
}
