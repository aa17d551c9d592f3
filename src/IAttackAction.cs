using System;

/// <summary>
/// A character's attack. Implementations are components added to the character by type; the
/// triggers are forwarded from the attack clip's animation events and only play visuals.
/// </summary>
public interface IAttackAction : IWelbevexAction
{
    void AttackHit_AnimationTrigger();
    void AttackHitFinal_AnimationTrigger();
    void AttackFinish_AnimationTrigger();

    /// <summary>
    /// Component type for an attack id from the card data; null means the character cannot attack.
    /// </summary>
    static Type GetAttackType(int attackType)
    {
        return attackType switch
        {
            1 => typeof(Attack_Melee),
            2 => typeof(Attack_Ranged),
            _ => null
        };
    }
}
