/*
 * Holds one serialized Vector2 in an asset, so scripts that reference the same asset share one
 * value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Vector2Variable", menuName = "Scriptable Object/Vector2 Variable")]
public class Vector2Variable : ScriptableObject
{
    [SerializeField]
    private Vector2 value;

    public Vector2 Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
