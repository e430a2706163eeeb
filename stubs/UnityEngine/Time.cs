// Stand-in for UnityEngine.Time (Unity cannot be had here): the host's frame loop sets it.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}
