/*
 * Keeps a single instance that sets up the app's outside services at startup. It scales the mobile
 * screen resolution, connects Google Play game services and in-app billing, and wires AdMob and
 * Unity Ads callbacks. Gameplay and UI code later call its public methods to show leaderboards,
 * banners, interstitials and rewarded videos. Most requests switch on SceneControl's mini loading
 * UI, and the matching result callback switches it off again. Rewarded-video results go to
 * AdRewardManager.ins, when it exists, as GetReward or CancleReward.
 */
using System.Collections;
using UnityEngine;

public class App : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake; later instances destroy themselves and leave this
    /// untouched.
    /// </summary>
    public static App ins;

    public string gameName;
    public string marketUrl;
    public float version;
    public string photonAppId_main;
    public string photonAppId_test;
    /// <summary>
    /// Display name and icon for the gold and exp currencies.
    /// </summary>
    public Specific gold, exp;

    public bool isUsePhotonServerAsTest;

    [SerializeField]
    private string testDeviceId;
    [SerializeField]
    private string bannerId;
    [SerializeField]
    private string interstisialId;
    [SerializeField]
    private string videoId;
    [SerializeField]
    private string unityAdsGameId;
    [SerializeField]
    private bool useAdmobBanner;
    [SerializeField]
    private bool useAdmobInterstitial;
    [SerializeField]
    private bool useAdmobVideo;
    [SerializeField]
    private bool useUnityAds;
    /// <summary>
    /// When true, Start overwrites the three serialized AdMob unit IDs with the fixed strings in
    /// code before any AdMob call reads them.
    /// </summary>
    [SerializeField]
    private bool isAdmobTestMode = true;
    /// <summary>
    /// Start value for the Unity Ads countdown. With 2, every second call to TryShowUnityRewardAds
    /// returns the ad coroutine.
    /// </summary>
    [SerializeField]
    int targetLeftCntForShowingUnityAd = 2;

    public bool isShowBannerOnInvenOpen;

    public string[] stagePaths;

    /// <summary>
    /// Created lazily by ToggleBanner on the first show and reused after that; static, so it is
    /// shared across instances.
    /// </summary>
    public static GoogleMobileAdBanner googleBanner;

    /// <summary>
    /// Serializable so the inspector can fill each currency's localized name and icon.
    /// </summary>
    [System.Serializable]
    public class Specific
    {
        public JLang.Data name;
        public Sprite icon;
    }

    /// <summary>
    /// A duplicate App destroys its whole game object, so other components on that object go with
    /// it.
    /// </summary>
    protected void Awake()
    {
        // 01. 싱글턴 체크
        if (ins)
        {
            Destroy(gameObject);
            return;
        }
        ins = this;
    }

    /// <summary>
    /// Set to true once a Google Play connection attempt reports back, whether it worked or failed,
    /// so other code can tell the attempt has finished.
    /// </summary>
    [HideInInspector]
    public bool isTryGooglePlayConnect;

    void Start()
    {
        #region Screen
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                // Mathf.Lerp clamps t to 0..1, so the scale runs from 0.7 at widths of 1280 or
                // less down to 0.5 at 1920 or more. For example, width 1600 gives t = 0.5 and a
                // rate of 0.6; a 1920x1080 screen becomes 960x540.
                float screenRate = Mathf.Lerp(0.7f, 0.5f, (Screen.currentResolution.width - 1280f) / 640);
                Debug.Log("UnityJ : " + Screen.width + "/" + Screen.height + "/" + screenRate);
                Screen.SetResolution((int)(Screen.currentResolution.width * screenRate), (int)(Screen.currentResolution.height * screenRate), false);
                // Only on phones: the screen is kept from dimming during play.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                break;
        }
        #endregion
        #region Google Game Service
        // Handlers are attached before Connect so the connection result is not missed.
        GooglePlayConnection.ActionPlayerConnected += OnPlayerConnected;
        GooglePlayConnection.ActionPlayerDisconnected += OnPlayerDisconnected;
        GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
        GooglePlayConnection.Instance.Connect();

        // These leaderboard handlers drive ShowLeaderBoards: a score submit leads to showing the
        // board, and the board loading hides the loading UI.
        GooglePlayManager.ActionScoreSubmited += OnScoreSubmited;
        GooglePlayManager.ActionScoresListLoaded += OnScoreUpdated;
        GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderboardLoaded;
        #endregion
        #region Admob
        if(isAdmobTestMode)
        {
            bannerId = "YOUR_ADMOB_BANNER_UNIT_ID";
            interstisialId = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
            videoId = "YOUR_ADMOB_REWARDED_VIDEO_UNIT_ID";
        }

        // The banner block runs first and initialises the AdMob client, so the interstitial block
        // below finds it already initialised and only changes the unit ID if it differs.
        if (useAdmobBanner)
        {
            AndroidAdMob.Client.Init(bannerId);
            AndroidAdMob.Client.SetInterstisialsUnitID(interstisialId);
            AndroidAdMobController.Instance.SetRewardedVideoAdUnitID(videoId);
        }

        if (useAdmobInterstitial)
        {
            // Calls Init only when nothing has initialised the controller yet; otherwise it just
            // swaps in this interstitial unit ID.
            if (AndroidAdMobController.Instance.IsInited)
            {
                if (!AndroidAdMobController.Instance.InterstisialUnitId.Equals(interstisialId))
                {
                    AndroidAdMobController.Instance.SetInterstisialsUnitID(interstisialId);
                }
            }
            else
            {
                AndroidAdMobController.Instance.Init(interstisialId);
            }

            // Every interstitial end (closed, failed to load, or user left the app) hides the
            // loading UI that ShowFullScreenAd turned on.
            AndroidAdMobController.Instance.OnInterstitialLoaded += OnInterstisialsLoaded;
            AndroidAdMobController.Instance.OnInterstitialOpened += OnInterstisialsOpen;
            AndroidAdMobController.Instance.OnInterstitialClosed += OnInterstitialClosed;
            AndroidAdMobController.Instance.OnInterstitialFailedLoading += OnInterstitialFailedLoading;
            AndroidAdMobController.Instance.OnInterstitialLeftApplication += OnInterstitialLeftApplication;
        }

        // The rewarded-video handlers run ShowVideo's chain: load, then show on load, then reward
        // or cancel on close.
        if (useAdmobVideo)
        {
            AndroidAdMobController.Instance.OnRewardedVideoLoaded += HandleOnRewardedVideoLoaded;
            AndroidAdMobController.Instance.OnRewardedVideoAdClosed += HandleOnRewardedVideoAdClosed;
            AndroidAdMobController.Instance.OnRewardedVideoAdFailedToLoad += HandleOnRewardedVideoAdFailedToLoad;
            AndroidAdMobController.Instance.OnRewarded += OnRewarded;
        }
        #endregion

        #region InApp
        // Billing setup continues in OnBillingConnected, which then asks for product details.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.Client.Connect();
        #endregion

        #region Unity ads
        // Unity Ads starts only with a non-empty game ID. Otherwise the countdown stays 0, and the
        // first TryShowUnityRewardAds call still goes below zero and returns the ad coroutine.
        if (unityAdsGameId != null && unityAdsGameId != string.Empty)
        {
            UnityEngine.Advertisements.Advertisement.Initialize(unityAdsGameId);
            leftCntForShowingUnityAd = targetLeftCntForShowingUnityAd;
        }
        #endregion
    }

    void OnDestroy()
    {
        // Only the connection events are removed, and only while both Google Play singletons still
        // exist.
        if (!GooglePlayManager.IsDestroyed && !GooglePlayConnection.IsDestroyed)
        {
            GooglePlayConnection.ActionPlayerConnected -= OnPlayerConnected;
            GooglePlayConnection.ActionPlayerDisconnected -= OnPlayerDisconnected;
            GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
        }
    }

    /// <summary>
    /// Submits the kill count first; the leaderboard itself opens from OnScoreSubmited once the
    /// submit succeeds.
    /// </summary>
    public void ShowLeaderBoards()
    {
        if (GooglePlayConnection.Instance.IsConnected)
        {
            SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Loading...", "로딩중..."));
            Debug.Log("UnityJ : ShowLeaderBoards - score - " + User.ins.csd.kills);
            GooglePlayManager.Instance.SubmitScore("rank_killCount", User.ins.csd.kills);
        }
        else
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Google play service not connected.", "구글 플레이 서비스가 연결되어 있지 않습니다."), 1.5f);
        }
    }

    /// <summary>
    /// On success, opens the same "rank_killCount" board the score went to. On failure it only logs
    /// the message.
    /// </summary>
    void OnScoreSubmited(GP_LeaderboardResult result)
    {
        if (result.IsSucceeded)
        {
            Debug.Log("UnityJ : OnScoreSubmited - t");
            GooglePlayManager.Instance.ShowLeaderBoard("rank_killCount");
        }
        else
        {
            Debug.Log("UnityJ : OnScoreSubmited - f - " + result.Message);
        }
    }

    void OnScoreUpdated(GooglePlayResult res)
    {
    }

    /// <summary>
    /// Closes the loading UI that ShowLeaderBoards opened.
    /// </summary>
    void OnLeaderboardLoaded(GooglePlayResult _result)
    {
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }

    void OnPlayerDisconnected()
    {
        Debug.Log("UnityJ : OnPlayerDisconnected");
    }

    void OnPlayerConnected()
    {
        Debug.Log("UnityJ : OnPlayerConnected");
    }

    void ActionConnectionResultReceived(GooglePlayConnectionResult result)
    {
        if (result.IsSuccess)
        {
            Debug.Log("UnityJ : " + GooglePlayManager.Instance.player.name);
            Debug.Log("UnityJ : " + GooglePlayManager.Instance.currentAccount);
            Debug.Log("UnityJ : " + GooglePlayManager.Instance.player.playerId);
            // After a successful sign-in, the player's nickname is overwritten with the Google
            // Play player name.
            User.ins.csd.nick = GooglePlayManager.Instance.player.name;
        }
        else
        {
            Debug.Log("UnityJ : ActionConnectionResultReceived f " + result.code.ToString());
        }
        isTryGooglePlayConnect = true;
    }

    #region Admob
    /// <summary>
    /// Unsubscribes itself first so it runs for one setup result only. On success it moves on to
    /// product retrieval.
    /// </summary>
    private void OnBillingConnected(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;
        if (result.IsSuccess)
        {
            //Store connection is Successful. Next we loading product and customer purchasing details
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinised;
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }

        // Shows a native Android dialog with the response code whether setup worked or not.
        AndroidMessage.Create("Response??? ", result.Response.ToString() + " " + result.Message);
        Debug.Log("Response: " + result.ToString() + " " + result.Message);

    }

    /// <summary>
    /// Unsubscribes itself first, then shows and logs the outcome of loading the product and
    /// purchase inventory.
    /// </summary>
    void OnRetrieveProductsFinised(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinised;
        //unsubscribing from event to avoid firing this event more then once

        if (result.IsSuccess)
        {
            //Store lods is SUCCESSFUL!
            AndroidMessage.Create("Success", "Billing init complete inventory contains: " + AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count + " products");
            Debug.Log("Billing init complete inventory contains: " + AndroidInAppPurchaseManager.Client.Inventory.Purchases.Count + " products");

            // Logs the title of each product the inventory returned.
            foreach (GoogleProductTemplate tpl in AndroidInAppPurchaseManager.Client.Inventory.Products)
            {
                Debug.Log(tpl.Title);
            }

        }
        else
        {
            AndroidMessage.Create("Connection Response", result.Response.ToString() + " " + result.Message);
        }

        Debug.Log("Connection Response: " + result.Response.ToString() + " " + result.Message);

        // Runs on every retrieval result, success or not, so the purchase flow for "support_1000"
        // opens straight after billing setup.
        AndroidInAppPurchaseManager.Client.Purchase("support_1000"); //test for console purchase
    }

    /// <summary>
    /// Reports a purchase result in a native dialog, with the SKU and the raw purchase JSON on
    /// success.
    /// </summary>
    private void OnProductPurchased(BillingResult result)
    {
        if (result.IsSuccess)
        {
            AndroidMessage.Create("Product Purchased", result.Purchase.SKU + "\n Full Response: " + result.Purchase.OriginalJson);
        }
        else {
            AndroidMessage.Create("Product Purchase Failed", result.Response.ToString() + " " + result.Message);
        }

        Debug.Log("Purchased Response: " + result.Response.ToString() + " " + result.Message);

    }

    /// <summary>
    /// Does nothing unless AdMob banners are enabled. The first show creates the banner at the
    /// upper right; later calls only show or hide it. Hiding before the banner exists is a no-op.
    /// </summary>
    public void ToggleBanner(bool _isOn)
    {
        if (!useAdmobBanner)
            return;

        if (_isOn)
        {
            if (googleBanner != null)
            {
                googleBanner.Show();
            }
            else
            {
                Debug.Log("UnityJ : make banner!");
                googleBanner = AndroidAdMob.Client.CreateAdBanner(TextAnchor.UpperRight, GADBannerSize.BANNER);
            }
        }
        else
        {
            if (googleBanner != null)
            {
                googleBanner.Hide();
            }
        }
    }

    /// <summary>
    /// Turns on the loading UI, then picks an ad network at random; the chosen network's close or
    /// fail callback turns the UI off.
    /// </summary>
    public void ShowFullScreenAd()
    {
        SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Loading...", "로딩중..."));
        // Random.Range(0, 1) above 0.3 happens about 70% of the time and picks Unity Ads; the
        // other 30% goes to an AdMob interstitial.
        if (Random.Range(0f, 1f) > 0.3f)
        {
            // Started by name, so it resolves to the coroutine method of that name below.
            StartCoroutine("IEnum_showUnityAdWhenReady");
        }
        else
        {
            ShowInterstisials();
        }
    }

    public void ShowInterstisials()
    {
        AndroidAdMobController.Instance.StartInterstitialAd();
    }

    void OnInterstisialsLoaded()
    {
    }

    void OnInterstisialsOpen()
    {
    }

    void OnInterstitialClosed()
    {
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }

    void OnInterstitialFailedLoading()
    {
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }

    void OnInterstitialLeftApplication()
    {
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }

    #region Rewarded video

    bool isWatchAdCompletely;

    /// <summary>
    /// Clears the completion flag before a new load so an earlier reward can't count for this
    /// video. The video shows as soon as HandleOnRewardedVideoLoaded fires.
    /// </summary>
    public void ShowVideo()
    {
        isWatchAdCompletely = false;
        AndroidAdMob.Client.LoadRewardedVideo();
        // Only on mobile platforms is the loading UI shown; elsewhere a console message is printed
        // instead.
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
            case RuntimePlatform.IPhonePlayer:
                SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Loading", "로딩중"));
                break;
            default:
                MonoBehaviour.print("모바일이 아니라 광고를 로딩한다는 로딩UI를 보여주지 않음");
                break;
        }
    }

    void HandleOnRewardedVideoLoaded()
    {
        AndroidAdMob.Client.ShowRewardedVideo();
    }

    /// <summary>
    /// Records that the reward was earned, so the close handler does not cancel it.
    /// </summary>
    void OnRewarded(string _str, int _i)
    {
        isWatchAdCompletely = true;
        if (AdRewardManager.ins)
        {
            AdRewardManager.ins.GetReward();
        }
    }

    /// <summary>
    /// In the Windows editor, closing counts as a full watch and grants the reward. On other
    /// platforms the reward is cancelled unless OnRewarded already ran for this video.
    /// </summary>
    void HandleOnRewardedVideoAdClosed()
    {
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            isWatchAdCompletely = true;
            if (AdRewardManager.ins)
            {
                AdRewardManager.ins.GetReward();
            }
        }
        else
        {
            if (isWatchAdCompletely)
            {
                //보상 줬음
            }
            else
            {
                if (AdRewardManager.ins)
                {
                    AdRewardManager.ins.CancleReward();
                }
            }
        }
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }

    /// <summary>
    /// A load failure is handled as a completed view: the reward is granted and the loading UI
    /// closed.
    /// </summary>
    void HandleOnRewardedVideoAdFailedToLoad(int i)
    {
        isWatchAdCompletely = true;
        if (AdRewardManager.ins)
        {
            AdRewardManager.ins.GetReward();
        }
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
    }
    #endregion
    #endregion

    #region Unity ads

    /// <summary>
    /// Countdown of calls left before TryShowUnityRewardAds returns the ad coroutine; reset to the
    /// target each time it fires.
    /// </summary>
    int leftCntForShowingUnityAd;

    /// <summary>
    /// Does not start anything itself. It returns the ad coroutine when the countdown reaches zero
    /// and null otherwise, so the caller must start or yield on the result. The chance argument is
    /// not read.
    /// </summary>
    public IEnumerator TryShowUnityRewardAds(float chance = 1)
    {
        leftCntForShowingUnityAd--;
        if (leftCntForShowingUnityAd <= 0)
        {
            leftCntForShowingUnityAd = targetLeftCntForShowingUnityAd;
            return IEnum_showUnityAdWhenReady();
        }
        return null;
    }

    /// <summary>
    /// Set false when an ad attempt begins and true by AdCallbackhandler; the coroutine waits on
    /// it.
    /// </summary>
    bool isUnityAdsWatchingEnd;
    /// <summary>
    /// Waits up to 5 seconds for the "rewardedVideo" placement to be ready. Then it keeps yielding
    /// until the result callback fires, so a caller yielding on it resumes only after the ad ends.
    /// </summary>
    public IEnumerator IEnum_showUnityAdWhenReady()
    {
        isUnityAdsWatchingEnd = false;
        var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = AdCallbackhandler };
        float giveUpTime = Time.time + 5;
        while (!UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            if (Time.time > giveUpTime)     // 초기화되지 않았거나 보여줄 광고가 없다
            {
                // Times out through the same handler a real result uses, so the loading UI is
                // closed and the wait flag set.
                AdCallbackhandler(UnityEngine.Advertisements.ShowResult.Failed);
                yield break;
            }
            yield return null;
        }
        UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);

        while (!isUnityAdsWatchingEnd)
        {
            yield return null;
        }
    }

    /// <summary>
    /// All three results (finished, skipped, failed) only log here. Each one closes the loading UI
    /// and ends the coroutine's wait.
    /// </summary>
    private void AdCallbackhandler(UnityEngine.Advertisements.ShowResult result)
    {
        switch (result)
        {
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                break;
            case UnityEngine.Advertisements.ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                break;
            case UnityEngine.Advertisements.ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                break;
        }
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);
        isUnityAdsWatchingEnd = true;
    }
    #endregion
}
