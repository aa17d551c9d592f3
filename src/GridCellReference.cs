/*
 * Returns the inline GridCell while UseConstant is true, otherwise reads the GridCellVariable
 * asset, which must be assigned.
 */
using UnityEngine;
using System;

[Serializable]
public class GridCellReference
{
    public bool UseConstant = true;
    public GridCell ConstantValue;
    public GridCellVariable Variable;

    public GridCell Value
    {
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
