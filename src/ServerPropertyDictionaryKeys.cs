/// <summary>
/// Keys of the dedicated server's session properties; clients match sessions on these.
/// </summary>
public static class ServerPropertyDictionaryKeys
{
    /// <summary>
    /// 0 while the server waits for players.
    /// </summary>
    public const string ServerIdleStatus = "ServerIdleStatus";
}
