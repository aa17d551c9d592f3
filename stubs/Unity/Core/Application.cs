// Stand-in for the Unity engine: Application (data paths, batch mode, frame rate, Quit, the log event).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handlers = logMessageReceived;
            if (handlers == null) return;
            foreach (LogCallback h in handlers.GetInvocationList())
            {
                try { h(condition, stackTrace, type); }
                catch (Exception e) { Engine.LogOutput?.WriteLine("[exception in log handler] " + e.Message); }
            }
        }

        /// <summary>StreamingAssets next to the program.</summary>
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        private static string dataPath;

        /// <summary>UNITY_STANDIN_DATA, else ~/.local/share/standin-game; Engine.Reset sets it for tests. The folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                dataPath ??= Environment.GetEnvironmentVariable("UNITY_STANDIN_DATA") is string env && env != ""
                    ? env
                    : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "standin-game");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set => dataPath = value;
        }

        /// <summary>True when the command line holds -batchmode (the dedicated server); tests may set it.</summary>
        public static bool isBatchMode { get; set; } = DefaultBatchMode;

        internal static bool DefaultBatchMode => Array.Exists(Environment.GetCommandLineArgs(), a => a == "-batchmode");

        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Set by Quit; read through Engine.QuitRequested (the host stops after the command that quit).</summary>
        internal static bool quitRequested;

        public static void Quit()
        {
            if (quitRequested) return;
            quitRequested = true;
            foreach (GameObject go in PlayerLoop.SceneObjects(true))
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) PlayerLoop.Send(mb, "OnApplicationQuit");
        }
    }
}
