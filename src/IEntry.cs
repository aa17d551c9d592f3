using System;

/// <summary>
/// What a character does as it enters the grid. Implementations are plain classes with a public
/// parameterless constructor, built on the state authority.
/// </summary>
public interface IEntry
{
    void Setup(WelbevexCharacterController controller);

    /// <summary>
    /// Null or empty targets mean the entry has no target.
    /// </summary>
    void EntryInvoke(GridPosition[] targetPositions);

    void EntryHit_AnimationTrigger();
    void EntryHitFinal_AnimationTrigger();
    void EntryFinish_AnimationTrigger();

    /// <summary>
    /// Class for an entry id from the card data; null for an unknown id.
    /// </summary>
    static Type GetEntryType(int entryId)
    {
        return entryId switch
        {
            1 => typeof(Entry_Default),
            2 => typeof(Entry_SingleApplyBuff),
            _ => null
        };
    }
}
