using UnityEngine;

/// <summary>
/// Sits on the dim sum and durian effect prefabs. Card_DimSum and Card_Durian time the hurt reaction
/// to half its duration. The effect removes itself once the duration has passed.
/// </summary>
public class DimSum_ActionController : MonoBehaviour
{
    [SerializeField] private float actionDuration = 2f;

    private void Start()
    {
        Destroy(gameObject, actionDuration);
    }

    public float GetActionDuration()
    {
        return actionDuration;
    }
}
