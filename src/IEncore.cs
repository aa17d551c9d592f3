using System;

/// <summary>
/// What a character does as it leaves the grid. Implementations are plain classes with a public
/// parameterless constructor.
/// </summary>
public interface IEncore
{
    void Setup(WelbevexCharacterController controller);

    void EncoreHit_AnimationTrigger();
    void EncoreHitFinal_AnimationTrigger();
    void EncoreFinish_AnimationTrigger();

    /// <summary>
    /// Class for an encore id from the card data. No encore exists yet, so every id gives null.
    /// </summary>
    static Type GetEncoreType(int encoreId)
    {
        return null;
    }
}
