/*
 * Heals every character of the player's faction by COFFEE_HEAL in one play, whichever single ally
 * was picked. It then queues an animation that spawns a proxy over each healed character and plays
 * their hurt animation halfway through. GetValidPositionsPrimitive and ValidateAction govern the
 * pick, but Invoke scans the whole board again and does not read targetPositions. Invoke filters
 * positions and references with the same faction test, so the coroutine receives two lists that
 * line up index for index. Setup must run first, because every path reads
 * playerController.Faction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Card_Coffee : ICardAction
{
    private FusionGameplayPlayerController playerController;
    
    private static readonly int card_id = 10001;

    private static readonly int card_cost = 3;

    /// <summary>
    /// The heal given to each matching character; for example, three allies each receive Heal(3).
    /// </summary>
    public static readonly int COFFEE_HEAL = 3;
    public int CardId => card_id;

    public int StaminaCost => card_cost;
    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 1;

    public int MandatorySelectionCount => 1;

    public string ActionName => "PlayCard_Coffee";
    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    /// <summary>
    /// Offers every character whose faction matches the player's, and units with no faction system,
    /// which ValidateAction also accepts.
    /// </summary>
    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> validFriendlyPositions = new List<GridPosition>();
        List<GridPosition> charactersPositions = PathfindingController.Instance.FindAllCharactersPrimitive();
        foreach (GridPosition charactersPositionOfVitality in charactersPositions)
        {
            PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(charactersPositionOfVitality);
            if (unitReferences.FactionSystemReference == null || this.playerController.Faction == unitReferences.FactionSystemReference.Faction)
            {
                validFriendlyPositions.Add(charactersPositionOfVitality);
            }
        }
        
        return validFriendlyPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        // Only too many targets are refused. For example, Length 2 gives 2 > 1 and returns false.
        if (targetPositions.Length > this.SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        if (!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError("Not in Map Bounds");
            return false;
        }
        
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }
        
        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);

        // A target with no faction system passes with only a log line; otherwise its faction must
        // equal the player's.
        if (unitReferences.FactionSystemReference != null)
        {
            if (unitReferences.FactionSystemReference.Faction != this.playerController.Faction)
            {
                Debug.LogError("Attempting to case coffee on an enemy unit");
                return false;
            }
        }
        else
        {
            Debug.Log("Unit has no faction (or at least, no faction system), damaging indiscriminately");
        }

        return true;
    }
    
    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Both arrays are indexed with the same i, so the reference lookup must return one
        // reference per position, in the same order.
        GridPosition[] charactersPositions = PathfindingController.Instance.FindAllCharactersPrimitive().ToArray();
        List<GridPosition> charactersPositionsOfFriends = new List<GridPosition>();
        PathfindingController.UnitReferences[] charactersPositionReferencesVitality = PathfindingController.Instance.GetAllCharacterReferenceOnGridPositionsPrimitive(charactersPositions);
        for (var index = 0; index < charactersPositionReferencesVitality.Length; index++)
        {
            // The null-conditional turns a missing faction system into null, which never equals
            // the player's faction. Such characters are therefore neither healed nor animated
            // here.
            if (charactersPositionReferencesVitality[index].FactionSystemReference?.Faction == this.playerController.Faction)
            {
                // HealthSystemReference is used without a null test, so every matching character
                // must carry one.
                charactersPositionReferencesVitality[index].HealthSystemReference.Heal(COFFEE_HEAL);
                
                charactersPositionsOfFriends.Add(charactersPositions[index]);
            }
        }

        // The Where filter repeats the loop's faction test, so references come out in the same
        // order as charactersPositionsOfFriends. For example, allies at board indices 0 and 2 give
        // both lists in the order 0, 2.
        MainGameplayController.Instance.EnqueueSequentialAnimation(Coffee(charactersPositionsOfFriends.ToArray(), charactersPositionReferencesVitality.Where(r => r.FactionSystemReference?.Faction == this.playerController.Faction).ToArray()));
    }

    private IEnumerator Coffee(GridPosition[] positions, PathfindingController.UnitReferences[] unitReferences)
    {
        // The card's data, looked up by id, supplies the asset bundle used for every proxy.
        CardModel cardModel = CardModel.GetCardData(card_id);
        
        // Only this first proxy is kept, because its Coffee_ActionController supplies the duration
        // for all waits. positions must therefore hold at least one entry.
        GameObject coffeeProxyPrefab = MainGameplayController.Instance.SpawnUnsycProxyPrefab(positions[0].GetWorldPosition(border:GridMakerConstants.cellSize), Quaternion.Euler(90, 0 , 0), cardModel.AnimationAssetBundle);
        float animDuration = coffeeProxyPrefab.GetComponent<Coffee_ActionController>().GetActionDuration();
        
        if (positions.Length > 1)
        {
            // One more proxy is spawned for each further ally; their durations are not read.
            for (int i = 1; i < positions.Length; i++)
            {
                MainGameplayController.Instance.SpawnUnsycProxyPrefab(positions[i].GetWorldPosition(border:GridMakerConstants.cellSize), Quaternion.Euler(90, 0 , 0), cardModel.AnimationAssetBundle);
            }
        }
        
        // Half the first proxy's duration passes before the hurt animations and half after. For
        // example, 1.6 s gives two waits of 0.8 s.
        yield return new WaitForSeconds(animDuration / 2);
        
        // Plays the hurt animation on every character reference passed in: only the healed allies.
        for (int i = 0; i < unitReferences.Length; i++)
        {
            unitReferences[i].WelbevexCharacterController.FinalHurtAnimation();
        }
        
        yield return new WaitForSeconds(animDuration / 2);
    }
}
