// Stand-in for the Unity engine API: Debug, writing to the console.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Prints to standard output, unlike Unity, which writes to its console and log file.
    /// </summary>
    public static class Debug
    {
        static readonly object sync = new object();

        static void Write(string level, object message)
        {
            lock (sync)
                Console.WriteLine("[" + level + "] " + (message ?? "Null"));
        }

        public static void Log(object message) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        public static void LogException(Exception exception) => Write("Exception", exception);
    }
}
