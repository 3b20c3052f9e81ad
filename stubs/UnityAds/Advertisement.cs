// Stand-in of Unity Ads (UnityEngine.Advertisements): no ad network here, so it is unsupported, never ready, and Show reports Failed.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported => false;
        public static bool isInitialized => false;
        public static void Initialize(string appId, bool testMode) => Debug.LogWarning("Unity Ads: not supported here; " + appId + " not initialized.");
        public static bool IsReady(string placementId) => false;
        public static void Show(string placementId, ShowOptions options)
        {
            Debug.LogWarning("Unity Ads: no ad to show for " + placementId + ".");
            options?.resultCallback?.Invoke(ShowResult.Failed);
        }
    }
}
