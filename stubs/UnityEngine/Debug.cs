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
        public static void Log(object message, Object context) { Log(message); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogFormat(Object context, string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarning(object message) { StandIn.Log.Write("WARNING: " + Text(message)); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
        public static void LogWarningFormat(Object context, string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogError(object message) { StandIn.Log.Write("ERROR: " + Text(message)); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        public static void LogErrorFormat(Object context, string format, params object[] args) { LogError(string.Format(format, args)); }

        public static void LogException(Exception exception)
        {
            StandIn.Log.WriteException(exception ?? new NullReferenceException());
        }

        public static void LogException(Exception exception, Object context) { LogException(exception); }

        public static void LogAssertion(object message) { LogError("Assertion failed: " + Text(message)); }

        public static void Assert(bool condition)
        {
            if (!condition) LogAssertion("Assertion failed");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition) LogAssertion(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }

        public static void Break() { }
    }
}
