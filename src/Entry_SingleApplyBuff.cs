using UnityEngine;

/// <summary>
/// Entry 2: plays the entry animation and, with a target, applies the buff set by SetBuffId to the
/// unit there until the end of that unit owner's next turn.
/// </summary>
public class Entry_SingleApplyBuff : Entry_Default
{
    private int buffId;

    /// <summary>
    /// Must be called before EntryInvoke.
    /// </summary>
    public void SetBuffId(int buffId)
    {
        this.buffId = buffId;
    }

    public override void EntryInvoke(GridPosition[] targetPositions)
    {
        if (targetPositions != null && targetPositions.Length > 0)
        {
            PathfindingController.UnitReferences target = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
            Buff buff = target.BuffSystemReference?.ApplyBuff(buffId);
            if (buff != null && target.WelbevexCharacterController != null)
            {
                buff.AddListener_OnGame(target.WelbevexCharacterController.Object.InputAuthority, BuffListenerType.TurnEndResolve);
            }
            else
            {
                Debug.LogError($"Buff {buffId} could not be applied on {targetPositions[0]}");
            }
        }

        PlayEntry();
    }
}
