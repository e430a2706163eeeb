// Stand-in for legacy Unity Ads (UnityEngine.Advertisements; Unity Ads and an ad network cannot be had here): ready once
// initialized, and every show reports Failed through its result callback on a later frame.

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public System.Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        static bool initialized;
        static Advertisement() { Host.OnReset(() => initialized = false); }

        public static void Initialize(string gameId) => initialized = true;
        public static bool IsReady(string placementId) => initialized;
        public static void Show(string placementId, ShowOptions showOptions)
            => ServiceReplies.Later(() => showOptions?.resultCallback?.Invoke(ShowResult.Failed));
    }
}
