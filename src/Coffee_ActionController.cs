using UnityEngine;

/// <summary>
/// Sits on the coffee effect prefab. Card_Coffee times the hurt reaction
/// to half its duration. The effect removes itself once the duration has passed.
/// </summary>
public class Coffee_ActionController : MonoBehaviour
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
