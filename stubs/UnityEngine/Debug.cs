// Stand-in for Unity's engine (Debug), written for this project: log lines go to StandIn.Log (kept for tests,
// echoed to standard output). Warnings and errors carry a prefix; drawing calls do nothing.
using System;
using StandIn;

namespace UnityEngine
{
    public static class Debug
    {
        public static bool isDebugBuild => false;

        private static string Text(object _message)
        {
            return _message == null ? "Null" : _message.ToString();
        }

        public static void Log(object message) { StandIn.Log.Write(Text(message)); }

        public static void LogWarning(object message) { StandIn.Log.Write("WARNING: " + Text(message)); }

        public static void LogError(object message) { StandIn.Log.Write("ERROR: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }

        public static void LogException(Exception exception)
        {
            StandIn.Log.WriteException(exception ?? new NullReferenceException());
        }
    }
}
