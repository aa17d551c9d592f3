/*
 * Spawns a character on an empty cell and can have it apply buff 1 to one nearby non-allied
 * character, using the spawned unit's Entry_SingleApplyBuff entry action.
 * GetValidPositionsPrimitive narrows the choices one pick at a time. ValidateAction re-checks the
 * finished selection, and Invoke spawns the unit, turns it toward the target and applies the buff.
 * Setup stores the player controller whose faction separates allies from targets, so it must be
 * called before the other methods.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Card_PaparazziBasic : ICardAction
{
    /// <summary>
    /// Doubles as the unit id handed to SpawnCharacter, so it decides which character appears.
    /// </summary>
    private static readonly int card_id = 13;
    private static readonly int card_cost = 1;
    private FusionGameplayPlayerController playerController;

    /// <summary>
    /// Range for FindAllCharactersPrimitive, measured from the spawn cell, when finding characters
    /// that can be buffed.
    /// </summary>
    private static int PAPARAZZI_BUFF_RANGE = 1;
    private static int PAPARAZZI_BUFF_ID = 1;

    public string ActionName => "Card_PaparazziBasic";

    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 2;
    /// <summary>
    /// Two selections are possible but only the first, the spawn cell, is mandatory.
    /// </summary>
    public int MandatorySelectionCount => 1;

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        // Left null once the selection already holds two or more positions.
        List<GridPosition> positionsList = null;

        List<GridPositionFusion> listPositionsSoFar = positionsSoFar.ToList();

        if (listPositionsSoFar.Count == 0)
        {
            // With nothing chosen yet, any unoccupied cell can receive the unit.
            positionsList = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        }
        else if (listPositionsSoFar.Count == 1)
        {
            List<GridPosition> positionsIn1Range = PathfindingController.Instance.FindAllCharactersPrimitive(new GridPosition(listPositionsSoFar[0]), PAPARAZZI_BUFF_RANGE);
            // With the spawn cell chosen, the options are characters near it whose faction differs
            // from the player's.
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

        // Bounds and emptiness of the spawn cell are checked again here, independent of what was
        // offered.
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

        // Stopping after one valid position succeeds; the buff step is simply skipped.
        if (targetPositions.Length < 2)
        {
            Debug.Log($"No targetposition provided for enemy to debuff, not applying buff");
            return true;
        }

        // The optional target has to be a non-allied character that owns a buff system.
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
        // The character appears at the first position, with the card id as its unit id.
        NetworkObject spawnedCharacter = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, card_id);

        WelbevexCharacterController welbevexController = spawnedCharacter.GetComponent<WelbevexCharacterController>();

        // SetBuffId has to come before EntryInvoke below, so the entry applies buff 1.
        Entry_SingleApplyBuff entry_ApplyBuff = welbevexController.GetEntryAction() as Entry_SingleApplyBuff;
        entry_ApplyBuff.SetBuffId(PAPARAZZI_BUFF_ID);

        if (targetPositions.Length >= 2)
        {

            GridPosition m_GridPos = welbevexController.GetGridPosition();

            // Offset from the spawned unit's own grid cell to the target, with grid y placed in
            // the vector's y.
            Vector3 dirToTargetBeforeRotation = new Vector3(targetPositions[1].x - m_GridPos.x, targetPositions[1].y - m_GridPos.y);


            // Heading in degrees from grid +y toward +x. For example, an offset of (1, 1) gives 45
            // degrees, and (0, -1) gives 180.
            float angle = Mathf.Atan2(dirToTargetBeforeRotation.x, dirToTargetBeforeRotation.y) * Mathf.Rad2Deg;

            welbevexController.RotateCharacter(Quaternion.Euler(0, angle, 0));

            entry_ApplyBuff.EntryInvoke(new GridPosition[] { targetPositions[1] });

        }
        else
        {

            // With no target chosen, the entry action is invoked with null.
            entry_ApplyBuff.EntryInvoke(null);
        }
    }
}
