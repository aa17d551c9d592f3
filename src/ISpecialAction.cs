using System;

/// <summary>
/// A character's special. Implementations are components added to the character by type; the
/// triggers are forwarded from the special clip's animation events and only play visuals.
/// </summary>
public interface ISpecialAction : IWelbevexAction
{
    void SpecialHit_AnimationTrigger();
    void SpecialHitFinal_AnimationTrigger();
    void SpecialFinish_AnimationTrigger();

    /// <summary>
    /// Component type for a special id from the card data; null means the character has no special.
    /// </summary>
    static Type GetSpecialType(int specialType)
    {
        return specialType switch
        {
            1 => typeof(Special_SecondWind),
            _ => null
        };
    }
}
