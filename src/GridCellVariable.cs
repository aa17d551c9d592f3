/*
 * Holds one serialized GridCell in an asset, so every script referencing that asset reads and
 * writes the same cell.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "GridCellVariable", menuName = "Scriptable Object/GridCell Variable")]
public class GridCellVariable : ScriptableObject
{
    [SerializeField]
    private GridCell value;

    public GridCell Value
    {
        get { return value; }
        set { this.value = value; }
    }
}
