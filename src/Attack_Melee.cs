using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Attack 1: one character of another faction, not Untargetable, at Distance &lt;= AttackRange,
/// takes Max(0, AttackDamage). Cost 1.
/// </summary>
public class Attack_Melee : MonoBehaviour, IAttackAction
{
    protected WelbevexCharacterController controller;

    public int SelectionCount => 1;
    public int MandatorySelectionCount => 1;
    public virtual string ActionName => "Attack_Melee";
    public int StaminaCost => 1;
    public GridHighlightType MainHighlight => GridHighlightType.Enemy;

    public void Setup(WelbevexCharacterController controller)
    {
        this.controller = controller;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        List<GridPosition> validPositions = new List<GridPosition>();
        if (positionsSoFar.Length >= SelectionCount)
        {
            return validPositions;
        }

        foreach (GridPosition position in PathfindingController.Instance.FindAllCharactersPrimitive(controller.GetGridPosition(), controller.AttackRange))
        {
            if (IsTargetable(PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(position)))
            {
                validPositions.Add(position);
            }
        }
        return validPositions;
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length != SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is not the number of targets ({SelectionCount})");
            return false;
        }

        if (PathfindingController.Instance.GetOccupantOnGridPrimitive(targetPositions[0]) != Occupant.Character)
        {
            Debug.LogError("No Character on that GridPosition");
            return false;
        }

        if (GridPosition.Distance(controller.GetGridPosition(), targetPositions[0]) > controller.AttackRange)
        {
            Debug.LogError($"Target is out of attack range {controller.AttackRange}");
            return false;
        }

        if (!IsTargetable(PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0])))
        {
            Debug.LogError("Target is an ally, itself or untargetable");
            return false;
        }

        return true;
    }

    /// <summary>
    /// Damage lands at once; the attack and the target's hurt reaction are queued as visuals.
    /// </summary>
    public void Invoke(GridPosition[] targetPositions)
    {
        PathfindingController.UnitReferences target = PathfindingController.Instance.GetCharacterReferenceOnGridPositionPrimitive(targetPositions[0]);
        GridPosition origin = controller.GetGridPosition();

        if (target.HealthSystemReference != null)
        {
            target.HealthSystemReference.Damage(Mathf.Max(0, controller.AttackDamage));
        }

        MainGameplayController.Instance.EnqueueSequentialAnimation(Attack(origin, targetPositions[0], target));
    }

    // The animation events need no work of their own: the queued visual plays the hit.
    public void AttackHit_AnimationTrigger()
    {
    }

    public void AttackHitFinal_AnimationTrigger()
    {
    }

    public void AttackFinish_AnimationTrigger()
    {
    }

    /// <summary>
    /// A unit without a faction system counts as an enemy, as the cards treat it.
    /// </summary>
    private bool IsTargetable(PathfindingController.UnitReferences target)
    {
        if (target.CharacterReference == null || target.CharacterReference == (ICharacter)controller)
        {
            return false;
        }
        if (target.FactionSystemReference != null && target.FactionSystemReference.Faction == controller.Faction)
        {
            return false;
        }
        return !(target.CharacterReference is IStatusEffectSystem status && status.Untargetable);
    }

    /// <summary>
    /// Faces the target, plays the attack and the hurt reaction at its midpoint.
    /// </summary>
    protected virtual IEnumerator Attack(GridPosition origin, GridPosition targetPosition, PathfindingController.UnitReferences target)
    {
        FaceTarget(origin, targetPosition);
        float attackTime = controller.AttackAnimation();

        yield return new WaitForSeconds(attackTime / 2f);

        if (target.WelbevexCharacterController != null)
        {
            target.WelbevexCharacterController.FinalHurtAnimation();
        }

        yield return new WaitForSeconds(attackTime / 2f);
    }

    protected void FaceTarget(GridPosition origin, GridPosition targetPosition)
    {
        // Yaw from the grid offset, with grid y as forward.
        float angle = Mathf.Atan2(targetPosition.x - origin.x, targetPosition.y - origin.y) * Mathf.Rad2Deg;
        controller.RotateCharacter(Quaternion.Euler(0, angle, 0));
    }
}
