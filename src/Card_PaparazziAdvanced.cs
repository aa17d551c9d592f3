/*
 * Spawns a character on an empty cell and, if a second cell is picked, turns it to face a nearby
 * non-allied character and applies buff 2 to that character through the spawned unit's
 * Entry_SingleApplyBuff entry action. GetValidPositionsPrimitive offers candidate cells one pick
 * at a time. ValidateAction re-checks the whole selection, and Invoke spawns the unit through
 * MainGameplayController and drives its entry action. Setup has to run first, because the stored
 * player controller supplies the faction used to leave out allies.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Card_PaparazziAdvanced : ICardAction
{
    /// <summary>
    /// Also passed to SpawnCharacter in Invoke as the unit id, so this number picks which character
    /// gets spawned.
    /// </summary>
    private static readonly int card_id = 14;
    private static readonly int card_cost = 2;
    private FusionGameplayPlayerController playerController;

    /// <summary>
    /// Passed as the range to FindAllCharactersPrimitive around the chosen spawn cell when listing
    /// possible buff targets.
    /// </summary>
    private static int PAPARAZZI_BUFF_RANGE = 1;
    private static int PAPARAZZI_BUFF_ID = 2;

    public string ActionName => "Card_PaparazziAdvanced";

    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 2;
    /// <summary>
    /// Only the spawn cell is required; the second, enemy cell may be left out.
    /// </summary>
    public int MandatorySelectionCount => 1;

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        // Stays null when two or more positions are already chosen, so no further cells are
        // offered.
        List<GridPosition> positionsList = null;

        List<GridPositionFusion> listPositionsSoFar = positionsSoFar.ToList();

        if (listPositionsSoFar.Count == 0)
        {
            // First pick: every unoccupied cell is a possible spawn spot.
            positionsList = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        }
        else if (listPositionsSoFar.Count == 1)
        {
            List<GridPosition> positionsIn1Range = PathfindingController.Instance.FindAllCharactersPrimitive(new GridPosition(listPositionsSoFar[0]), PAPARAZZI_BUFF_RANGE);
            // Second pick: characters in range of the spawn cell, minus any whose faction matches
            // the playing player's.
            positionsList = positionsIn1Range.Where(gp => PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(gp).FactionSystemReference.Faction != this.playerController.Faction).ToList();
        }

        return positionsList;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount}");
            return false;
        }

        if (targetPositions.Length < 1)
        {
            Debug.LogError($"No targetPosition provided to spawn unit on");
            return false;
        }

        // The spawn cell must be on the map and empty, matching what the first pick offered.
        if(!PathfindingController.Instance.IsWithinMapBounds(targetPositions[0]))
        {
            Debug.LogError($"Not in Map Bounds");
            return false;
        }
        if (PathfindingController.Instance.IsOccupiedPrimitive(targetPositions[0]))
        {
            Debug.LogError($"Cell is Occupied");
            return false;
        }

        // A single position is a complete play: the unit still spawns, and its entry runs with no
        // target.
        if (targetPositions.Length < 2)
        {
            Debug.Log($"No targetposition provided for enemy to debuff, not applying buff");
            return true;
        }

        // A second cell must hold a character that is not an ally and has a buff system to receive
        // the buff.
        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[1]) != Occupant.Character)
        {
            Debug.LogError($"No character in specified cell");
            return false;
        }

        PathfindingController.UnitReferences unitReferences = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[1]);

        if (unitReferences.FactionSystemReference.Faction == playerController.Faction)
        {
            Debug.Log("Targetting an ally");
            return false;
        }

        if (unitReferences.BuffSystemReference == null)
        {
            Debug.Log("Target has no buff system");
            return false;
        }

       
        return true;
    }

    public void Invoke(PlayerRef sender, GridPosition[] targetPositions)
    {
        // Only targetPositions[0] is used for the spawn; sender and the card id go along to
        // SpawnCharacter.
        NetworkObject spawnedCharacter = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, card_id);

        WelbevexCharacterController welbevexController = spawnedCharacter.GetComponent<WelbevexCharacterController>();

        // The result is used without a null check, so the spawned unit's entry action is expected
        // to be an Entry_SingleApplyBuff. The buff id is set before EntryInvoke so the entry
        // applies this card's buff.
        Entry_SingleApplyBuff entry_ApplyBuff = welbevexController.GetEntryAction() as Entry_SingleApplyBuff;
        entry_ApplyBuff.SetBuffId(PAPARAZZI_BUFF_ID);

        if (targetPositions.Length >= 2)
        {

            GridPosition m_GridPos = welbevexController.GetGridPosition();

            // Grid x and y become the vector's x and y, giving the offset from the spawned unit to
            // the target cell.
            Vector3 dirToTargetBeforeRotation = new Vector3(targetPositions[1].x - m_GridPos.x, targetPositions[1].y - m_GridPos.y);


            // Atan2(x, y) measures the heading from grid +y toward +x. A target one cell toward +x
            // gives 90 degrees, one cell toward +y gives 0, and one toward -x gives -90. The angle
            // is then used as a turn about the world up axis.
            float angle = Mathf.Atan2(dirToTargetBeforeRotation.x, dirToTargetBeforeRotation.y) * Mathf.Rad2Deg;

            welbevexController.RotateCharacter(Quaternion.Euler(0, angle, 0));

            entry_ApplyBuff.EntryInvoke(new GridPosition[] { targetPositions[1] });

        }
        else
        {

            // With no second target, the entry action runs with null instead of an empty array.
            entry_ApplyBuff.EntryInvoke(null);
        }
    }
}
