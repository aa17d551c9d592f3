/*
 * Holds one serialized float in an asset, so scripts referencing the same asset share one value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "FloatVariable", menuName = "Scriptable Object/Float Variable")]
public class FloatVariable : ScriptableObject
{
    [SerializeField]
    private float value;

    public float Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
