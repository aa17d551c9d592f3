using UnityEngine;

public static class CommandLineUtils
{
    /// <summary>
    /// True when the process was started with -batchmode, as the dedicated server is.
    /// </summary>
    public static bool IsHeadlessMode()
    {
        return Application.isBatchMode;
    }
}
