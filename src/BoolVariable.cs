/*
 * Holds one serialized bool in an asset, so every script referencing the asset reads and writes
 * one value.
 */
using UnityEngine; 
 
[CreateAssetMenu(fileName = "BoolVariable", menuName = "Scriptable Object/Bool Variable")]
public class BoolVariable : ScriptableObject
{
    [SerializeField]
    private bool value; 

    public bool Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
