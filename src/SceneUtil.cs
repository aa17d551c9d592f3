using UnityEngine.SceneManagement;

public static class SceneUtil
{
    /// <summary>
    /// Loads the named scene in single mode, so objects not kept with DontDestroyOnLoad are destroyed.
    /// </summary>
    public static void SwitchToScene(string scene)
    {
        SceneManager.LoadScene(scene);
    }
}
