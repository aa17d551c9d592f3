using UnityEngine;

public static class PlayerInformation
{
    /// <summary>
    /// Holds the local name in a static field for this process. It starts empty until something
    /// assigns it.
    /// </summary>
    public static string PlayerName = "";   //setting each other
}
