/*
 * Picks the inline GameObject array or the shared GameObjectArrayVariable asset's array, depending
 * on UseConstant.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectArrayReference
{
    public bool UseConstant = true;

    public GameObject[] ConstantValue;
    public GameObjectArrayVariable Variable;

    public GameObject[] Value
    {
        // The array itself is returned, not a copy, so changing its elements changes the source.
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
