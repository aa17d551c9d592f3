using System.Collections.Generic;
using Fusion;

public static class FusionServerCustomProperties
{
    /// <summary>
    /// A new dictionary on each call: the server starts idle, which is what a hosting client's
    /// StartGame filters on.
    /// </summary>
    public static Dictionary<string, SessionProperty> GetDefaultServerProperties()
    {
        return new Dictionary<string, SessionProperty>()
        {
            { ServerPropertyDictionaryKeys.ServerIdleStatus, 0 }
        };
    }
}
