/*
 * Reads a PlayerRefVariable asset's PlayerRef, casts it to int and returns it as a float.
 */
using System;

[Serializable]
public class PlayerRefReference
{
    public PlayerRefVariable Variable;

    public float Value
    {
        get { return (int)Variable.Value; }
    }
}
