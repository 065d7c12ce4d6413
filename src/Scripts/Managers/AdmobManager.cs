using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

public class AdmobManager : MonoBehaviour
{
    private BannerView bannerView;
    [HideInInspector] public int bannerLoadedTime;
    [HideInInspector] public InterstitialAd interstitial;
    public bool admobCalled;
    private RewardBasedVideoAd rewardBasedVideo;

    [Header("BANNER")]
    [SerializeField]
    private string android_bannerId = string.Empty;
    [SerializeField]
    private string ios_bannerId = string.Empty;

    [Header("INTERSTITIAL")]
    [Space(20)]
    [SerializeField]
    private string android_InterstitialId = string.Empty;
    [SerializeField]
    private string ios_InterstitialId = string.Empty;

    [Header("REWARDED_VIDEO")]
    [Space(20)]
    [SerializeField]
    private string android_rewardedVideoId = string.Empty;
    [SerializeField]
    private string ios_rewardedVideoId = string.Empty;

    private string reason = string.Empty;

    public void Init()
    {
        string appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);

        RequestInterstitial();
        InitRewardVideo();
    }

    //REWARD VIDEO
    public void InitRewardVideo()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;

        this.RequestRewardBasedVideo();
    }

    private void RequestRewardBasedVideo()
    {
#if UNITY_IOS
        string adUnitId = ios_rewardedVideoId;
#else
        string adUnitId = android_rewardedVideoId;
#endif

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        rewardBasedVideo.LoadAd(request, adUnitId);
    }
    public void HandleRewardBasedVideoLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print(
            "HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoClosed event received");
        this.RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
             + amount.ToString() + " " + type);
        if (GameManager.instance != null)
        {
            GameManager.instance.uiManager.HideVideoPanel();
            GameManager.instance.gridManager.RevertGridToHistory();
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleRewardBasedVideoLeftApplication event received");
    }

    public bool IsVideoRewardLoaded()
    {
        int interval = PlayerPrefs.GetInt(ConstantKey.VIDEO_INTERVAL_TIME, 2);
        int currentInterval = PlayerPrefs.GetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 2);
        if (currentInterval < interval)
        {
            return false;
        }
        if (!this.rewardBasedVideo.IsLoaded())
        {
            //A failed load is asked for again when the video is next due
            this.RequestRewardBasedVideo();
        }
        return this.rewardBasedVideo.IsLoaded();
    }

    public bool ShowVideoReward()
    {
        if (this.rewardBasedVideo.IsLoaded())
        {
            PlayerPrefs.SetInt(ConstantKey.CURRENT_VIDEO_INTERVAL_TIME, 0);
            this.rewardBasedVideo.Show();
            return true;
        }
        return false;
    }

    //Banner
    private void RequestBanner()
    {
#if UNITY_IOS
        string adUnitId = ios_bannerId;
#else
        string adUnitId = android_bannerId;
#endif

        if (this.bannerView != null)
        {
            this.bannerView.Destroy();
        }

        // Create a 320x50 banner at the bottom of the screen.
        this.bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

        // Called when an ad request has successfully loaded.
        this.bannerView.OnAdLoaded += this.HandleOnBannerAdLoaded;
        // Called when an ad request failed to load.
        this.bannerView.OnAdFailedToLoad += this.HandleOnBannerAdFailedToLoad;
        // Called when an ad is clicked.
        this.bannerView.OnAdOpening += this.HandleOnBannerAdOpened;
        // Called when the ad is closed.
        this.bannerView.OnAdClosed += this.HandleOnBannerAdClosed;
        // Called when the ad click caused the user to leave the application.
        this.bannerView.OnAdLeavingApplication += this.HandleOnBannerAdLeftApplication;

        AdRequest request = new AdRequest.Builder().Build();
        this.bannerView.LoadAd(request);

    }

    public void HandleOnBannerAdLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");

        bannerLoadedTime = -1;
    }

    public void HandleOnBannerAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        bannerLoadedTime--;
        if (bannerLoadedTime > 0 && !admobCalled)
        {
            RequestBanner();
        }
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);

    }

    public void HandleOnBannerAdOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }

    public void HandleOnBannerAdClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void HandleOnBannerAdLeftApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");

        GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
    }

    public void ShowBanner()
    {
        bannerLoadedTime = 3;
        RequestBanner();
    }

    //FULL_SCREEN
    private void RequestInterstitial()
    {
#if UNITY_IOS
        string adUnitId = ios_InterstitialId;
#else
        string adUnitId = android_InterstitialId;
#endif
        // Create an interstitial.
        this.interstitial = new InterstitialAd(adUnitId);

        // Called when an ad request has successfully loaded.
        this.interstitial.OnAdLoaded += this.HandleOnInterstitialAdLoaded;
        // Called when an ad request failed to load.
        this.interstitial.OnAdFailedToLoad += this.HandleOnInterstitialAdFailedToLoad;
        // Called when an ad is clicked.
        this.interstitial.OnAdOpening += this.HandleOnInterstitialAdOpened;
        // Called when the ad is closed.
        this.interstitial.OnAdClosed += this.HandleOnInterstitialAdClosed;
        // Called when the ad click caused the user to leave the application.
        this.interstitial.OnAdLeavingApplication += this.HandleOnInterstitialAdLeftApplication;
        AdRequest request = new AdRequest.Builder().Build();
        this.interstitial.LoadAd(request);
    }
    public void HandleOnInterstitialAdLoaded(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }

    public void HandleOnInterstitialAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnInterstitialAdOpened(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");

    }

    public void HandleOnInterstitialAdClosed(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
        GameManager.instance.screenState = GameManager.ScreenStates.Normal;
        if (reason == "GameOver")
        {
            GameManager.instance.uiManager.ShowGameOver(GameManager.instance.scoreManager.Score, GameManager.instance.scoreManager.isHadHighScore);
            StartCoroutine(GameManager.instance.uiManager.PlaySoundCoroutine(GameManager.instance.uiManager.gameOverPanel.Find("Main_Panel").GetComponent<AudioSource>()));
            GameManager.instance.scoreManager.Score = 0;
        }
        interstitial.Destroy();
        RequestInterstitial();
    }

    public void HandleOnInterstitialAdLeftApplication(object sender, System.EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeftApplication event received");
    }

    //EVENT HANDLE
    public void ShowInterstitial(string _reason = "")
    {
        if (interstitial != null && interstitial.IsLoaded())
        {
            reason = _reason;
            GameManager.instance.screenState = GameManager.ScreenStates.AdOpening;
            interstitial.Show();
        }
    }
}
