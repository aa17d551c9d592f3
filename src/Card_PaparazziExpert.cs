/*
 * Spawns a character on an empty cell and optionally has it apply buff 3 to a nearby non-allied
 * character through the spawned unit's Entry_SingleApplyBuff entry action. Cell choices come from
 * GetValidPositionsPrimitive one pick at a time. ValidateAction checks the final picks, and Invoke
 * spawns, rotates and triggers the entry. Setup must run before targeting, because the stored
 * player controller's faction is what keeps allies out of the target list.
 */
using System.Collections.Generic;
using System.Linq;
using Fusion;
using UnityEngine;

public class Card_PaparazziExpert : ICardAction
{
    /// <summary>
    /// Also serves as the unit id given to SpawnCharacter in Invoke.
    /// </summary>
    private static readonly int card_id = 15;
    private static readonly int card_cost = 3;
    private FusionGameplayPlayerController playerController;

    /// <summary>
    /// Range handed to FindAllCharactersPrimitive around the spawn cell when listing buff targets.
    /// </summary>
    private static int PAPARAZZI_BUFF_RANGE = 1;
    private static int PAPARAZZI_BUFF_ID = 3;

    public string ActionName => "Card_PaparazziExpert";

    public int CardId => card_id;

    public int StaminaCost => card_cost;

    public GridHighlightType MainHighlight => GridHighlightType.Ally;
    public int SelectionCount => 2;
    /// <summary>
    /// The second, enemy pick is optional; only the spawn cell must be chosen.
    /// </summary>
    public int MandatorySelectionCount => 1;

    public void Setup(FusionGameplayPlayerController playerController)
    {
        this.playerController = playerController;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        // Remains null when the selection already has two or more positions.
        List<GridPosition> positionsList = null;

        List<GridPositionFusion> listPositionsSoFar = positionsSoFar.ToList();

        if (listPositionsSoFar.Count == 0)
        {
            // First pick lists every unoccupied cell.
            positionsList = PathfindingController.Instance.FindAllUnoccupiedCellsPrimitive();
        }
        else if (listPositionsSoFar.Count == 1)
        {
            List<GridPosition> positionsIn1Range = PathfindingController.Instance.FindAllCharactersPrimitive(new GridPosition(listPositionsSoFar[0]), PAPARAZZI_BUFF_RANGE);
            // Second pick keeps only characters near the spawn cell that are not in the player's
            // faction.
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

        // First position: inside the map and not occupied.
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

        // Returning true here lets the card be played with just a spawn cell.
        if (targetPositions.Length < 2)
        {
            Debug.Log($"No targetposition provided for enemy to debuff, not applying buff");
            return true;
        }

        // Rejects the optional target unless it is a non-allied character with a buff system.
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
        // Spawns at the first position, with sender and the card id passed along.
        NetworkObject spawnedCharacter = MainGameplayController.Instance.SpawnCharacter(targetPositions[0], sender, card_id);

        WelbevexCharacterController welbevexController = spawnedCharacter.GetComponent<WelbevexCharacterController>();

        // Entry_SingleApplyBuff cast; the buff id must be set before the entry action is invoked.
        Entry_SingleApplyBuff entry_ApplyBuff = welbevexController.GetEntryAction() as Entry_SingleApplyBuff;
        entry_ApplyBuff.SetBuffId(PAPARAZZI_BUFF_ID);

        if (targetPositions.Length >= 2)
        {

            GridPosition m_GridPos = welbevexController.GetGridPosition();

            // Vector from the unit's grid cell to the target, built from grid x and y.
            Vector3 dirToTargetBeforeRotation = new Vector3(targetPositions[1].x - m_GridPos.x, targetPositions[1].y - m_GridPos.y);


            // Degrees from grid +y toward +x. An offset of (-1, 0) gives -90 degrees, and (0, 1)
            // gives 0.
            float angle = Mathf.Atan2(dirToTargetBeforeRotation.x, dirToTargetBeforeRotation.y) * Mathf.Rad2Deg;

            welbevexController.RotateCharacter(Quaternion.Euler(0, angle, 0));

            entry_ApplyBuff.EntryInvoke(new GridPosition[] { targetPositions[1] });

        }
        else
        {

            // No target chosen, so EntryInvoke receives null.
            entry_ApplyBuff.EntryInvoke(null);
        }
    }
}
