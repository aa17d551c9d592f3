/// <summary>
/// How a buff is applied. Secret buffs act on their own through events.
/// </summary>
public enum BuffApplierType
{
    ALL,
    Secret
}
