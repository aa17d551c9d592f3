/*
 * Returns the inline GameObject while UseConstant is true, otherwise the shared GameObjectVariable
 * asset's object.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectReference
{
    public bool UseConstant = true;

    public GameObject ConstantValue;
    public GameObjectVariable Variable;

    public GameObject Value
    {
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
