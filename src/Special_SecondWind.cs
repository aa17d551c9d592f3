using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Special 1: no target (the player clicks the unit itself); the unit heals SECOND_WIND_HEAL.
/// Cost 2.
/// </summary>
public class Special_SecondWind : MonoBehaviour, ISpecialAction
{
    public static readonly int SECOND_WIND_HEAL = 2;

    private WelbevexCharacterController controller;

    public int SelectionCount => 0;
    public int MandatorySelectionCount => 0;
    public string ActionName => "Special_SecondWind";
    public int StaminaCost => 2;
    public GridHighlightType MainHighlight => GridHighlightType.Special;

    public void Setup(WelbevexCharacterController controller)
    {
        this.controller = controller;
    }

    public List<GridPosition> GetValidPositionsPrimitive(GridPositionFusion[] positionsSoFar)
    {
        return new List<GridPosition>();
    }

    public bool ValidateAction(GridPosition[] targetPositions)
    {
        if (targetPositions.Length > SelectionCount)
        {
            Debug.LogError($"Target Positions ({targetPositions.Length}) is more than max targets ({SelectionCount})");
            return false;
        }
        return true;
    }

    /// <summary>
    /// The heal lands at once; the special animation is queued as a visual.
    /// </summary>
    public void Invoke(GridPosition[] targetPositions)
    {
        controller.Heal(SECOND_WIND_HEAL);

        MainGameplayController.Instance.EnqueueSequentialAnimation(SecondWind());
    }

    // The animation events need no work of their own: the queued visual plays the special.
    public void SpecialHit_AnimationTrigger()
    {
    }

    public void SpecialHitFinal_AnimationTrigger()
    {
    }

    public void SpecialFinish_AnimationTrigger()
    {
    }

    IEnumerator SecondWind()
    {
        yield return new WaitForSeconds(controller.SpecialAnimation());
    }
}
