// Stand-in for UnityEngine.Application, Screen and their enums (Unity cannot be had here): a desktop player with no internet.
namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>A desktop player, unless a test's own call sets another (not Unity API).</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        /// <summary>There is no internet here: NotReachable, unless a test's own call sets it (not Unity API).</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);
        public static void Quit() => Host.quitRequested = true;
    }

    public struct Resolution { public int width, height; }
    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static Resolution currentResolution => new Resolution { width = width, height = height };
        public static int sleepTimeout { get; set; }
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; }
    }
}
