// Stand-in for UnityEngine.Debug (Unity cannot be had here): log lines go to the host's log; drawn lines are editor-only and dropped.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Host.onLog?.Invoke(message == null ? "Null" : message.ToString());
        public static void LogWarning(object message) => Log(message);
        public static void LogError(object message) { Host.errorCount++; Log("Error: " + message); }
        public static void LogException(Exception e) { Host.errorCount++; Log("Exception: " + e); }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
    }
}
