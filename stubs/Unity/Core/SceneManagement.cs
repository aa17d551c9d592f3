// Stand-in for the Unity engine: UnityEngine.SceneManagement; scenes are builders registered with Engine.RegisterScene.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get; internal set; }
        public int handle => buildIndex + 1;
        public bool IsValid() => name != null && buildIndex >= 0;

        public bool Equals(Scene other) => name == other.name && buildIndex == other.buildIndex;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => buildIndex;
        public static bool operator ==(Scene a, Scene b) => a.Equals(b);
        public static bool operator !=(Scene a, Scene b) => !a.Equals(b);
    }

    public static class SceneManager
    {
        private static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        private static Scene active = new Scene { name = "", buildIndex = -1 };
        private static readonly List<(int index, LoadSceneMode mode)> pending = new List<(int, LoadSceneMode)>();

        /// <summary>Raised after a scene's objects are built and awake, before their Start.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings => scenes.Count;

        public static Scene GetActiveScene() => active;

        public static Scene GetSceneByBuildIndex(int index) =>
            scenes.TryGetValue(index, out var s) ? new Scene { name = s.name, buildIndex = index, isLoaded = active.buildIndex == index } : new Scene { buildIndex = -1 };

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            foreach (var s in scenes)
                if (s.Value.name == sceneName) { LoadScene(s.Key, mode); return; }
            Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
        }

        /// <summary>Outside a frame (host, tests) the scene loads at once; inside a frame or command, at the end of that frame, as Unity loads it on the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (PlayerLoop.inFrame || Engine.commandDepth > 0) pending.Add((sceneBuildIndex, mode));
            else LoadNow(sceneBuildIndex, mode);
        }

        internal static void Register(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);

        internal static void ApplyPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                LoadNow(p.index, p.mode);
            }
        }

        private static void LoadNow(int index, LoadSceneMode mode)
        {
            var (name, build) = scenes[index];
            if (mode == LoadSceneMode.Single) PlayerLoop.DestroySceneObjects(false);
            var scene = new Scene { name = name, buildIndex = index, isLoaded = true };
            if (mode == LoadSceneMode.Single) active = scene;
            PlayerLoop.suspend++;
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { PlayerLoop.suspend--; }
            PlayerLoop.RefreshAll();
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { name = "", buildIndex = -1 };
        }
    }
}
