// The build list: each scene's builder creates the objects the scene file would hold.
using UnityEngine;

public static partial class SceneBuilders
{
    public static void RegisterAll()
    {
        RegisterMenuScenes();
        RegisterGameScenes();
    }
}
