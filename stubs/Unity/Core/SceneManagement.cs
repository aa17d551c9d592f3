// Stand-in for the Unity engine: UnityEngine.SceneManagement; scenes are builders registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static Scene active = new Scene { name = "", buildIndex = -1 };
        private static readonly List<int> pending = new List<int>();

        /// <summary>Raised after a scene's objects are built and awake, before their Start (the network stand-in spawns its scene objects then).</summary>
        internal static event Action<Scene> sceneLoaded;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            foreach (var s in scenes)
                if (s.Value.name == sceneName) { LoadScene(s.Key); return; }
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }

        /// <summary>Single mode. Outside a frame (host, tests) the scene loads at once; inside a frame or command, at the end of that frame, as Unity loads it on the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (PlayerLoop.inFrame || Engine.commandDepth > 0) pending.Add(sceneBuildIndex);
            else LoadNow(sceneBuildIndex);
        }

        internal static void Register(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        internal static void ApplyPending()
        {
            while (pending.Count > 0)
            {
                int index = pending[0];
                pending.RemoveAt(0);
                LoadNow(index);
            }
        }

        private static void LoadNow(int index)
        {
            var (name, build) = scenes[index];
            PlayerLoop.DestroySceneObjects(false);
            active = new Scene { name = name, buildIndex = index };
            PlayerLoop.suspend++;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { PlayerLoop.suspend--; }
            PlayerLoop.RefreshAll();
            sceneLoaded?.Invoke(active);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { name = "", buildIndex = -1 };
        }
    }
}
