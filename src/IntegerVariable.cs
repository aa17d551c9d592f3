/*
 * Holds one serialized int in an asset, so scripts that reference the same asset share one value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "IntegerVariable", menuName = "Scriptable Object/Integer Variable")]
public class IntegerVariable : ScriptableObject
{
    [SerializeField]
    private int value;

    public int Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
