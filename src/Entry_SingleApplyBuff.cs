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
            // Buff.InstantiateBuff ties a timed buff to the end of its holder owner's next turn.
            PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]).BuffSystemReference.ApplyBuff(buffId);
        }

        PlayEntry();
    }
}
