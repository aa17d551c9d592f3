/*
 * Holds one serialized int array in an asset; the getter returns that array itself, so element
 * changes reach every reader.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "IntegerArrayVariable", menuName = "Scriptable Object/Integer Array Variable")]
public class IntegerArrayVariable : ScriptableObject
{
    [SerializeField]
    private int[] value;

    public int[] Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
