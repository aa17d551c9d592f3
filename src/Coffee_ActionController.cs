using System.Collections;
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
        StartCoroutine(RemoveAfterDuration());
    }

    public float GetActionDuration()
    {
        return actionDuration;
    }

    private IEnumerator RemoveAfterDuration()
    {
        yield return new WaitForSeconds(actionDuration);
        Destroy(gameObject);
    }
}
