using System.Collections;
using Fusion;
using UnityEngine;

/// <summary>
/// Attack 2: the same rule as the melee attack; its visual is a projectile flying to the target.
/// </summary>
public class Attack_Ranged : Attack_Melee
{
    private static readonly int PROJECTILE_ID = 1;

    /// <summary>
    /// Spawned on the first shot and reused after it, since a projectile parks itself once it hits.
    /// </summary>
    private Projectile projectile;

    public override string ActionName => "Attack_Ranged";

    /// <summary>
    /// Faces the target, plays the attack, launches the projectile at its midpoint and plays the
    /// hurt reaction when it lands.
    /// </summary>
    protected override IEnumerator Attack(GridPosition origin, GridPosition targetPosition, PathfindingController.UnitReferences target)
    {
        FaceTarget(origin, targetPosition);
        float attackTime = controller.AttackAnimation();
        float flightTime = Mathf.Max(attackTime / 2f, 0.1f);

        yield return new WaitForSeconds(attackTime / 2f);

        if (projectile == null)
        {
            NetworkObject projectileObject = MainGameplayController.Instance.SpawnProjectile(PROJECTILE_ID);
            projectile = projectileObject == null ? null : projectileObject.GetComponent<Projectile>();
        }
        if (projectile != null)
        {
            projectile.Launch(origin.GetWorldPosition(), targetPosition.GetWorldPosition(), flightTime);
        }

        yield return new WaitForSeconds(flightTime);

        if (target.WelbevexCharacterController != null)
        {
            target.WelbevexCharacterController.FinalHurtAnimation();
        }

        yield return new WaitForSeconds(attackTime / 2f);
    }
}
