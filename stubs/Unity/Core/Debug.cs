// Stand-in for the Unity engine: Debug logging (to Engine.LogOutput, by default the console's error stream, and Application.logMessageReceived).
using System;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message, "");
        public static void LogWarning(object message) => Write(LogType.Warning, message, "");
        public static void LogError(object message) => Write(LogType.Error, message, "");

        public static void LogException(Exception exception) =>
            Write(LogType.Exception, $"{exception.GetType().Name}: {exception.Message}", exception.StackTrace ?? "");

        /// <summary>
        /// Only the overload with a message exists in this stub; Unity also has Assert(bool) and
        /// other overloads.
        /// </summary>
        public static void Assert(bool condition, object message) { if (!condition) Write(LogType.Assert, message, ""); }

        private static void Write(LogType type, object message, string stackTrace)
        {
            string text = message?.ToString() ?? "Null";
            var output = Engine.LogOutput;
            if (output != null)
            {
                string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[warning] " : $"[{type.ToString().ToLowerInvariant()}] ";
                output.WriteLine(prefix + text);
                if (type == LogType.Exception && stackTrace != "") output.WriteLine(stackTrace);
            }
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
