/// <summary>
/// A buff that changes no stat and reacts to an event instead.
/// </summary>
public abstract class Secret : Buff
{
    protected Secret()
    {
        BuffApplierType = BuffApplierType.Secret;
    }
}
