/*
 * Drives Appodeal ads from a singleton component. Start initializes the SDK with the Android key
 * for interstitial, banner and rewarded video, then shows a bottom banner if the settings allow
 * ads. Each Show method returns the result of Appodeal.show and passes the configured placement
 * name only when placements are enabled.
 */
using UnityEngine;
using AppodealAds.Unity.Api;

/// <summary>
/// AppodealController controls loading and showing of interstitial and rewarded ads
/// </summary>
public class AppodealController : MonoSingleton<AppodealController>
{
    [SerializeField] private bool _usePlacements;
    [SerializeField] private string _iOSAppKey = string.Empty;
    [SerializeField] private string _androidAppKey = string.Empty;

    [SerializeField] private string _rvPlacementName = string.Empty;
    [SerializeField] private string _interstitialPlacementName = string.Empty;
    [SerializeField] private string _bannerPlacementName = string.Empty;

    void Start()
    {
        string appKey = string.Empty;

        appKey = _androidAppKey;

        // The flags are OR-ed so that one call enables all three ad types.
        Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.BANNER | Appodeal.REWARDED_VIDEO);
        if (MonoSingleton<SettingsController>.Instance.Ads)
            ShowBanner();
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Losing focus does nothing here; only regaining focus resumes the SDK.
        if (hasFocus) Appodeal.onResume();
    }

    public bool ShowInterstitial()
    {
        return _usePlacements ? Appodeal.show(Appodeal.INTERSTITIAL, _interstitialPlacementName) : Appodeal.show(Appodeal.INTERSTITIAL);
    }

    public bool ShowRewardedAd()
    {
        return _usePlacements ? Appodeal.show(Appodeal.REWARDED_VIDEO, _rvPlacementName) : Appodeal.show(Appodeal.REWARDED_VIDEO);
    }

    public bool ShowBanner()
    {
        return _usePlacements ? Appodeal.show(Appodeal.BANNER_BOTTOM, _bannerPlacementName) : Appodeal.show(Appodeal.BANNER_BOTTOM);
    }
}
