/*
 * Returns the inline ConstantValue while UseConstant is true, otherwise the shared BoolVariable
 * asset's value.
 */
using System; 
 
[Serializable] 
public class BoolReference
{ 
    public bool UseConstant = true; 
    public bool ConstantValue; 
    public BoolVariable Variable;
 
    public bool Value 
    { 
        get { return UseConstant ? ConstantValue : Variable.Value; }
    }
}
