/// <summary>
/// Id 1001: the character cannot be targeted. Its aura removes it.
/// </summary>
public class UntargetableBuff : Buff
{
    public bool IsUntargetable => true;
}
