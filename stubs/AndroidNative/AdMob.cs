// Stand-in for the Android native plugin's AdMob classes (Stan's Assets style; the plugin and an ad network cannot be had here):
// every load fails on a later frame, so the game's own failure handlers run; a banner is an object that shows nothing.
using System;
using UnityEngine;

public enum GADBannerSize { BANNER }

public class GoogleMobileAdBanner
{
    internal GoogleMobileAdBanner() { }
    public void Show() { }
    public void Hide() { }
}

public static class AndroidAdMob
{
    public static AndroidAdMobController Client => AndroidAdMobController.Instance;
}

public class AndroidAdMobController
{
    const int ErrorCodeNetworkError = 2;
    static AndroidAdMobController instance;
    public static AndroidAdMobController Instance => instance ?? (instance = new AndroidAdMobController());
    static AndroidAdMobController() { Host.OnReset(() => instance = null); }

    public bool IsInited { get; private set; }
    public string InterstisialUnitId { get; private set; }

    public event Action OnInterstitialLoaded, OnInterstitialOpened, OnInterstitialClosed, OnInterstitialFailedLoading, OnInterstitialLeftApplication;
    public event Action OnRewardedVideoLoaded, OnRewardedVideoAdClosed;
    public event Action<int> OnRewardedVideoAdFailedToLoad;
    public event Action<string, int> OnRewarded;

    public void Init(string adUnitId) { IsInited = true; InterstisialUnitId = adUnitId; }
    public void SetInterstisialsUnitID(string adUnitId) => InterstisialUnitId = adUnitId;
    public void SetRewardedVideoAdUnitID(string adUnitId) { }

    public GoogleMobileAdBanner CreateAdBanner(TextAnchor anchor, GADBannerSize size) => new GoogleMobileAdBanner();

    // No ad network: the load reports a network error on a later frame.
    public void LoadRewardedVideo() => ServiceReplies.Later(() => OnRewardedVideoAdFailedToLoad?.Invoke(ErrorCodeNetworkError));
    // Nothing was ever loaded, so there is nothing to show.
    public void ShowRewardedVideo() { }
    public void StartInterstitialAd() => ServiceReplies.Later(() => OnInterstitialFailedLoading?.Invoke());
}
