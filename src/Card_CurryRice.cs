/*
 * Adds CURRY_RICE_STAMINA_GAIN to the playing player's stamina without a target, then queues a
 * one-second wait as its animation. SelectionCount and MandatorySelectionCount are zero,
 * GetValidPositionsPrimitive returns an empty list, and ValidateAction returns true for any input.
 * Setup must run before Invoke so that playerController is set.
 */
using System.Collections;
using System.Collections.Generic;
using Fusion;
using UnityEngine;

public class Card_CurryRice : ICardAction
{
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 10007;

    private static readonly int card_cost = 0;
    
    private static readonly string curryRiceActionPrefabPath = System.IO.Path.Combine(Application.streamingAssetsPath, "AssetBundles/prefabs/curryrice");

    public static readonly int CURRY_RICE_STAMINA_GAIN = 1;
    public int CardId => card_id;

    public int StaminaCost => card_cost;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    /// <summary>
    /// Zero selections means targetPositions can be empty; Invoke never reads it.
    /// </summary>
    public int SelectionCount => 0;

    public int MandatorySelectionCount => 0;

    public string ActionName => "PlayCard_CurryRice";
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
        // Stamina is set from its current value, so 4 becomes 5. The card's own cost is 0.
        this.playerController.SetCurrentStamina(this.playerController.CurrentStamina + CURRY_RICE_STAMINA_GAIN);
        
        MainGameplayController.Instance.EnqueueSequentialAnimation(CurryRice());
    }

    private IEnumerator CurryRice()
    {
        yield return new WaitForSeconds(1f);

    }
}
