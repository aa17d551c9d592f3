using UnityEngine;

/// <summary>
/// Sits on the spotlight effect prefab. Card_Spotlight times the hurt reaction
/// to half its duration. The effect removes itself once the duration has passed.
/// </summary>
public class Spotlight_ActionController : MonoBehaviour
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
