/*
 * Wraps the Google Mobile Ads SDK to run a bottom banner, a bottom medium-rectangle banner, an
 * interstitial and a rewarded video from one persistent object. Start initializes the SDK, hooks
 * the rewarded-video events and requests all four ads. An interstitial shows only once its
 * cooldown has run out, and the cooldown only counts down in Update while no rewarded video plays.
 * ShowVideoAds stores the caller's callbacks and silences game audio through AudioManager. The SDK
 * events then run those callbacks, restore sound and load the next video. Banner loads are skipped
 * while GameDataManager reports the no-ads flag.
 */
using UnityEngine;
using System.Collections;
using GoogleMobileAds.Api;
using System;
using GoogleMobileAds.Api.Mediation.UnityAds;

public class AdmobManager : MonoBehaviour
{
    public delegate void VoidCallback();

    /// <summary>
    /// Assigned only by GetSharedInstance, which creates the object on first use.
    /// </summary>
    static AdmobManager _sharedInstance;

    private InterstitialAd interstitial;
    /// <summary>
    /// The SDK's shared RewardBasedVideoAd instance; unlike the interstitial it is never recreated,
    /// so its handlers are attached once in Start.
    /// </summary>
    private RewardBasedVideoAd rewardBasedVideo;

    private BannerView bannerView;
    private BannerView biggerBannerView;

    /// <summary>
    /// Set together by ShowVideoAds. Finish runs on the reward event, closed runs on close, and
    /// failed runs on a load failure. Only the failed callback is cleared afterwards, on close.
    /// </summary>
    private VoidCallback _adFinishCallback = null;
    private VoidCallback _adFailedCallback = null;
    private VoidCallback _adClosedCallback = null;

    /// <summary>
    /// True from a successful ShowVideoAds until a reward, close or load failure. While true it
    /// blocks interstitials and pauses the interstitial cooldown.
    /// </summary>
    private bool _isRewardedPlaying = false;
    private bool _isInterstitialPlaying = false;

	private string _admobAppId = "YOUR_ADMOB_APP_ID";

    /// <summary>
    /// Seconds left before an interstitial may show; it must drop below zero. It starts at 30, so
    /// the first interstitial needs about 30 seconds of frames without a rewarded video.
    /// </summary>
    private float _interstitialCoolTime = 30;

    /// <summary>
    /// Creates the manager on a new GameObject kept across scene loads. The ad objects are built in
    /// Start, so the show and banner methods need Start to have run before they are called.
    /// </summary>
    public static AdmobManager GetSharedInstance()
    {
        if(_sharedInstance == null)
        {
            GameObject newGo = new GameObject("AdmobManager");

            _sharedInstance = newGo.AddComponent<AdmobManager>();
            DontDestroyOnLoad(newGo);
        }

        return _sharedInstance;
    }

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        // Set before Initialize so the game is not paused on iOS while a full-screen ad shows.
        MobileAds.SetiOSAppPauseOnBackground(false);

		// Initialize the Google Mobile Ads SDK.
		MobileAds.Initialize(_admobAppId);

        // Reports consent as granted to the Unity Ads mediation adapter.
        UnityAds.SetGDPRConsentMetaData(true);

		// Handlers are attached here rather than in RequestRewardBasedVideo, so reloading the same
		// instance does not stack duplicate handlers.
		this.rewardBasedVideo = RewardBasedVideoAd.Instance;
		this.rewardBasedVideo.OnAdLoaded += this.HandleRewardBasedVideoLoaded;
		this.rewardBasedVideo.OnAdFailedToLoad += this.HandleRewardBasedVideoFailedToLoad;
		this.rewardBasedVideo.OnAdOpening += this.HandleRewardBasedVideoOpened;
		this.rewardBasedVideo.OnAdStarted += this.HandleRewardBasedVideoStarted;
		this.rewardBasedVideo.OnAdRewarded += this.HandleRewardBasedVideoRewarded;
		this.rewardBasedVideo.OnAdClosed += this.HandleRewardBasedVideoClosed;
		this.rewardBasedVideo.OnAdLeavingApplication += this.HandleRewardBasedVideoLeftApplication;

        RequestBanner();
        RequestBiggerBanner();

        RequestInterstitial();
        RequestRewardBasedVideo();
    }

    public bool GetRewardedVideoPlaying()
    {
        return _isRewardedPlaying;
    }

    public bool GetInterstitialPlaying()
    {
        return _isInterstitialPlaying;
    }

    /// <summary>
    /// Builds a fresh InterstitialAd for every load and attaches the handlers to that new object,
    /// after destroying any previous one.
    /// </summary>
    private void RequestInterstitial()
    {
		string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        if(interstitial != null)
        {
            interstitial.Destroy();
        }

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(adUnitId);
        AdRequest request = new AdRequest.Builder().Build();

        // Called when an ad request has successfully loaded.
        this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        // Called when an ad request failed to load.
        this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        // Called when an ad is shown.
        this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
        // Called when the ad is closed.
        this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
        // Called when the ad click caused the user to leave the application.
        this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
    }

    /// <summary>
    /// Only issues a new load on the shared instance; no handlers are added here.
    /// </summary>
    private void RequestRewardBasedVideo()
    {
		string adUnitId = "YOUR_REWARDED_VIDEO_AD_UNIT_ID";

        AdRequest request = new AdRequest.Builder().Build();

        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    private void RequestBanner()
    {
		string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

		if (bannerView != null)
		{
			bannerView.Destroy();
		}

		bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        // Called when an ad request failed to load.
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        // Called when an ad is clicked.
        bannerView.OnAdOpening += this.HandleAdOpened;
        // Called when the user returned from the app after an ad click.
        bannerView.OnAdClosed += this.HandleAdClosed;
        // Called when the ad click caused the user to leave the application.
        bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

		AdRequest request = new AdRequest.Builder().Build();
        
        // Under the no-ads flag the BannerView is still created but never loaded, so later Show
        // and Hide calls still have an object to act on.
        if(GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
		    this.bannerView.LoadAd(request);
        }
    }

    private void RequestBiggerBanner()
    {
        string adUnitId = "YOUR_MEDIUM_RECTANGLE_AD_UNIT_ID";

        if(biggerBannerView != null)
        {
            biggerBannerView.Destroy();
        }

        biggerBannerView = new BannerView(adUnitId, AdSize.MediumRectangle, AdPosition.Bottom);

        biggerBannerView.OnAdLoaded += this.HandleAdLoaded;
        biggerBannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        biggerBannerView.OnAdOpening += this.HandleAdOpened;
        biggerBannerView.OnAdClosed += this.HandleAdClosed;
        biggerBannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        AdRequest request = new AdRequest.Builder().Build();

        if(GameDataManager.GetSharedInstance().GetIsNoAds() == false)
        {
            this.biggerBannerView.LoadAd(request);
            // The medium rectangle is hidden as soon as it is requested, so it appears only after
            // SetOnOffBiggerBannerView(true).
            this.SetOnOffBiggerBannerView(false);
        }
    }

    /// <summary>
    /// Shows only when all three conditions hold: loaded, cooldown below zero and no rewarded video
    /// playing. Otherwise it only logs, and nothing retries the show later.
    /// </summary>
    public void SetOnInterstitialAd()
    {
        if(interstitial.IsLoaded() && _interstitialCoolTime < 0 && _isRewardedPlaying == false)
        {
            _isInterstitialPlaying = true;
            interstitial.Show();
        }
        else
        {
            Debug.Log("Interstitial not ready");
        }
    }

    /// <summary>
    /// Replaces the cooldown rather than adding to it. With 25 seconds left, DelayInterstitial(10)
    /// leaves 10.
    /// </summary>
    public void DelayInterstitial(float delay)
    {
        _interstitialCoolTime = delay;
    }

    /// <summary>
    /// If no video is loaded, only the failed callback runs, right away. The callbacks are stored only
    /// when a video is loaded, so a stale set from an earlier call stays in place when it is not.
    /// </summary>
    public void ShowVideoAds(VoidCallback finishCallback, VoidCallback closeCallback, VoidCallback failedCallback)
    {
        if(rewardBasedVideo.IsLoaded())
        {
            _adFinishCallback = finishCallback;
            _adClosedCallback = closeCallback;
            _adFailedCallback = failedCallback;
            // Game audio is silenced before the video shows. DelayOnSound restores it after a
            // close, and the failed-load handler restores it at once.
            SetOnOffSound(false);
            rewardBasedVideo.Show();
            _isRewardedPlaying = true;
        }
        else
        {
            if(failedCallback != null)
            {
                failedCallback();
            }
        }
    }

    /// <summary>
    /// Hiding under the no-ads flag destroys the banner instead of hiding it, and this method does
    /// not recreate it.
    /// </summary>
    public void SetOnOffBannerView(bool isOn)
    {
        if(isOn)
        {
            bannerView.Show();
        }
        else
        {
            if(GameDataManager.GetSharedInstance().GetIsNoAds())
            {
                bannerView.Destroy();
            }
            else
            {
                bannerView.Hide();
            }
        }
    }

    public void SetOnOffBiggerBannerView(bool isOn)
    {
        if(isOn)
        {
            biggerBannerView.Show();
        }
        else
        {
            biggerBannerView.Hide();
        }
    }


    /// <summary>
    /// Changes only channels the player has not muted, so a muted preference survives an ad. The
    /// SFX volume is the global AudioListener volume. BGM sources ignore the listener volume, so
    /// BGM is set separately per source.
    /// </summary>
    public void SetOnOffSound(bool isOn)
    {
        if(AudioManager.GetSharedInstance().IsBgmMute() == false)
        {
            AudioManager.GetSharedInstance().SetBgmVolume(isOn ? 1 : 0);
        }

        if(AudioManager.GetSharedInstance().IsSfxMute() == false)
        {
            AudioManager.GetSharedInstance().SetSfxVolume(isOn ? 1 : 0);
        }
    }

    /// <summary>
    /// Waits half a second of scaled time after a rewarded close, then restores sound. It then
    /// replays BGM 6 or 7 if the matching GameDataManager flag is set. PlayBGM does nothing if that
    /// track is already playing.
    /// </summary>
    IEnumerator DelayOnSound()
    {
        yield return new WaitForSeconds(0.5f);

        SetOnOffSound(true);

        if(GameDataManager.GetSharedInstance().GetSpeicalAdPlay())
        {
            AudioManager.GetSharedInstance().PlayBGM(6, 1f); // Special Ad BGM
        }
        else if(GameDataManager.GetSharedInstance().GetChinaAdPlay())
        {
            AudioManager.GetSharedInstance().PlayBGM(7, 1f); // China Ad BGM
        }
    }

    #region Banner
    /// <summary>
    /// Handlers in this region are shared by both banner views and only log.
    /// </summary>
    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleAdFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
    #endregion
    #region Interstitial
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received");
    }

    public void HandleInterstitialFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: " + args.Message);
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
    }

    /// <summary>
    /// A shown interstitial is replaced by a freshly requested one. The playing flag clears only
    /// after the new request is issued.
    /// </summary>
    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");
        interstitial.Destroy();
        RequestInterstitial();

        _isInterstitialPlaying = false;
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
    }
    #endregion
    #region RewardedVideo
    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLoaded event received");
    }

    /// <summary>
    /// Load failures also come from the reload started after a close. Because close clears
    /// _adFailedCallback, that case resets the flag and sound but runs no caller callback.
    /// </summary>
    public void HandleRewardBasedVideoFailedToLoad(object sender, GoogleMobileAds.Api.AdFailedToLoadEventArgs args)
    {
        print("HandleRewardBasedVideoFailedToLoad event received with message: " + args.Message);

        _isRewardedPlaying = false;
        if(_adFailedCallback != null)
        {
            _adFailedCallback();
        }

        SetOnOffSound(true);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoStarted event received");

    }

    /// <summary>
    /// Order on close: clear the flag, run the closed callback, schedule the delayed sound restore,
    /// drop the failed callback, then load the next video. The finish and closed callbacks stay
    /// stored until the next successful ShowVideoAds.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoClosed event received");

        _isRewardedPlaying = false;
        if(_adClosedCallback != null)
        {
            _adClosedCallback();
        }

        StartCoroutine(DelayOnSound());
        _adFailedCallback = null;
        RequestRewardBasedVideo();
    }

    /// <summary>
    /// The reward type and amount are only logged; the finish callback takes no arguments, so
    /// callers are not told them.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, GoogleMobileAds.Api.Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print(
            "HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);
        _isRewardedPlaying = false;

        if(_adFinishCallback != null)
        {
            _adFinishCallback();
        }
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }
    #endregion


    /// <summary>
    /// The cooldown keeps falling below zero without a floor, and it freezes during a rewarded
    /// video.
    /// </summary>
    void Update()
    {
        if(_isRewardedPlaying == false)
        {
            _interstitialCoolTime -= Time.deltaTime;
        }
    }
}
