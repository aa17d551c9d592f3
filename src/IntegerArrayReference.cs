/*
 * Returns the inline int array or the IntegerArrayVariable asset's array, selected by UseConstant.
 */
using System;

[Serializable]
public class IntegerArrayReference
{
    public bool UseConstant = true;

    public int[] ConstantValue;
    public IntegerArrayVariable Variable;

    public int[] Value
    {
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
