/*
 * Returns ConstantValue while UseConstant is true, otherwise reads the FloatVariable asset, which
 * must then be assigned.
 */
using UnityEngine;
using System;

[Serializable]
public class FloatReference
{
    public bool UseConstant = true;
    public float ConstantValue;
    public FloatVariable Variable;

    public float Value
    {
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
