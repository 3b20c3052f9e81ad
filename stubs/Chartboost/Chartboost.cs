// Stand-in of the Chartboost SDK: no ad network here, so no rewarded video is ever cached or shown.
// Test hook (not Chartboost's): Chartboost.ReportRewardedVideoCompleted(location, reward) raises didCompleteRewardedVideo as a finished video would.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public static readonly CBLocation Default = new CBLocation("Default");
        public override string ToString() => name;
    }

    public class Chartboost : MonoBehaviour
    {
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static bool isInitialized() => false;
        public static void setAutoCacheAds(bool autoCacheAds) { }
        public static bool hasRewardedVideo(CBLocation location) => false;
        public static void showRewardedVideo(CBLocation location) => Debug.LogWarning("Chartboost: no rewarded video at " + location + ".");

        public static void ReportRewardedVideoCompleted(CBLocation location, int reward) => didCompleteRewardedVideo?.Invoke(location, reward);
    }
}
