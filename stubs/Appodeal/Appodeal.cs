// Stand-in for the Appodeal ads SDK (AppodealAds.Unity): a fake ad network that shows initialised ad types at once and logs each step.
using System.Collections.Generic;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IInterstitialAdListener
    {
        void onInterstitialLoaded(bool isPrecache);
        void onInterstitialFailedToLoad();
        void onInterstitialShown();
        void onInterstitialClosed();
        void onInterstitialClicked();
    }

    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoFinished(int amount, string name);
    }

    public interface IAppodealAdsClient
    {
        void initialize(string appKey, int adTypes);
        bool show(int adTypes, string placement);
        void onResume();
        void setInterstitialCallbacks(IInterstitialAdListener listener);
        void setRewardedVideoCallbacks(IRewardedVideoAdListener listener);
    }
}

namespace AppodealAds.Unity.Api
{
    /// <summary>Static ads API; forwards to the client made by AppodealAdsClientFactory, once per restart.</summary>
    public static class Appodeal
    {
        public const int INTERSTITIAL = 1, BANNER = 2, BANNER_BOTTOM = 4, REWARDED_VIDEO = 8;

        private static IAppodealAdsClient _client;

        static Appodeal() { Engine.Restarted += () => _client = null; }

        internal static IAppodealAdsClient Client => _client ?? (_client = AppodealAdsClientFactory.GetAppodealAdsClient());

        public static void initialize(string appKey, int adTypes) => Client.initialize(appKey, adTypes);
        public static bool show(int adTypes) => Client.show(adTypes, null);
        public static bool show(int adTypes, string placement) => Client.show(adTypes, placement);
        public static void onResume() => Client.onResume();
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) => Client.setInterstitialCallbacks(listener);
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => Client.setRewardedVideoCallbacks(listener);
    }
}

namespace AppodealAds.Unity.Android
{
    using AppodealAds.Unity.Api;

    /// <summary>The fake ad network: every initialised type is available and shown immediately.</summary>
    public class AndroidAppodealClient : IAppodealAdsClient
    {
        private const int Banners = Appodeal.BANNER | Appodeal.BANNER_BOTTOM;
        private int _adTypes;
        private IInterstitialAdListener _interstitialListener;
        private IRewardedVideoAdListener _rewardedListener;

        public bool BannerShown { get; private set; }

        public void initialize(string appKey, int adTypes)
        {
            _adTypes |= adTypes;
            Debug.Log("Appodeal: initialize \"" + appKey + "\" for " + Names(adTypes));
        }

        public bool show(int adTypes, string placement)
        {
            string where = placement == null ? "" : " (placement \"" + placement + "\")";
            bool shown = false;
            foreach (int type in new[] { Appodeal.INTERSTITIAL, Banners, Appodeal.REWARDED_VIDEO })
            {
                if ((adTypes & type) == 0) continue;
                if ((_adTypes & type) == 0)
                {
                    Debug.Log("Appodeal: " + Names(type) + " not initialised, not shown" + where);
                    continue;
                }
                Debug.Log("Appodeal: show " + Names(type) + where);
                shown = true;
                if (type == Banners) BannerShown = true;
                else if (type == Appodeal.INTERSTITIAL)
                {
                    _interstitialListener?.onInterstitialShown();
                    Debug.Log("Appodeal: interstitial closed" + where);
                    _interstitialListener?.onInterstitialClosed();
                }
                else
                {
                    _rewardedListener?.onRewardedVideoShown();
                    Debug.Log("Appodeal: rewarded video finished, reward 1 \"revive\"" + where);
                    _rewardedListener?.onRewardedVideoFinished(1, "revive");
                    Debug.Log("Appodeal: rewarded video closed" + where);
                    _rewardedListener?.onRewardedVideoClosed(true);
                }
            }
            return shown;
        }

        public void onResume() => Debug.Log("Appodeal: resume");

        public void setInterstitialCallbacks(IInterstitialAdListener listener) => _interstitialListener = listener;

        public void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) => _rewardedListener = listener;

        private static string Names(int adTypes)
        {
            var names = new List<string>();
            if ((adTypes & Appodeal.INTERSTITIAL) != 0) names.Add("interstitial");
            if ((adTypes & Banners) != 0) names.Add("banner");
            if ((adTypes & Appodeal.REWARDED_VIDEO) != 0) names.Add("rewarded video");
            return string.Join(", ", names);
        }
    }
}
