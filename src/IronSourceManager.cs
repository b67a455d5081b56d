/*
 * Wraps the IronSource ad SDK in one persistent Unity component that shows rewarded videos,
 * interstitials and a bottom banner. GetSharedInstance creates it on first use. Awake subscribes
 * handlers to SDK events and initializes the SDK with three ad units, and Start validates the
 * integration and loads the first interstitial. ShowVideoAds stores the caller's callbacks and
 * mutes audio; SDK events later run those callbacks, clear _isRewardedPlaying and restore sound.
 * Interstitials are gated by a cooldown that Update counts down only while no rewarded video
 * plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceManager : MonoBehaviour
{
	/// <summary>
	/// Set only by GetSharedInstance, so a copy of this component added to a scene some other way
	/// is not stored here.
	/// </summary>
	private static IronSourceManager _sharedInstance;
	/// <summary>
	/// These three callbacks come from the latest ShowVideoAds call. Each call overwrites them, and
	/// they stay set after the ad ends.
	/// </summary>
	private VoidCallback _adFinishCallback;
	private VoidCallback _adFailedCallback;
	private VoidCallback _adClosedCallback;
	/// <summary>
	/// True from the showRewardedVideo request until the closed or show-failed event arrives. While
	/// true, it blocks interstitials and pauses the cooldown.
	/// </summary>
	private bool _isRewardedPlaying;
	private string _ironsourceAppId = "YOUR_IRONSOURCE_APP_KEY";
	/// <summary>
	/// Seconds left before an interstitial may show. It starts at 30 and can go negative: after 35
	/// seconds of play outside rewarded videos it is -5, and SetOnInterstitialAd will show.
	/// </summary>
	private float _interstitialCoolTime = 30.0f;

	private void Awake()
    {
        IronSource.Agent.setUserId("YOUR_USER_ID");
        // Only the rewarded-closed, rewarded, rewarded-show-failed and interstitial-closed
        // handlers change state or call back. The other handlers only log.
        IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
        IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
        IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
        IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
        IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
        IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
        IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
        IronSourceEvents.onRewardedVideoAdClickedEvent += RewardedVideoAdClickedEvent;
        IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
        IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
        IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
        IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
        IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
        IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
        IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
        IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
        IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
        IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;



        // Initializes all three ad units with the app key in _ironsourceAppId.
        IronSource.Agent.init(_ironsourceAppId, IronSourceAdUnits.REWARDED_VIDEO,IronSourceAdUnits.INTERSTITIAL, IronSourceAdUnits.BANNER);


        
    }

    void Start()
    {
        IronSource.Agent.validateIntegration();

        // Loads the first interstitial; every later load is requested by
        // InterstitialAdClosedEvent.
        IronSource.Agent.loadInterstitial();
    }

    private void OnEnable()
    {
        

    }

    /// <summary>
    /// On first use, creates a GameObject, adds this component to it and marks it DontDestroyOnLoad
    /// so it survives scene changes. Later calls return the stored component.
    /// </summary>
    public static IronSourceManager GetSharedInstance()
    {
        if (_sharedInstance == null)
        {
            var inst = new GameObject("IronSourceManager");
            _sharedInstance = inst.AddComponent<IronSourceManager>();
            DontDestroyOnLoad(inst);
        }

        return _sharedInstance;
    }

	public void SetOnInterstitialAd()
    {
        // All three conditions must hold. Showing does not reset the cooldown, so it stays below
        // zero until someone calls DelayInterstitial.
        if (IronSource.Agent.isInterstitialReady() && _interstitialCoolTime < 0 && !_isRewardedPlaying)
        {
            IronSource.Agent.showInterstitial();
        }
        else
        {
            Debug.Log("Interstitial not ready");
        }
    }

    /// <summary>
    /// Replaces the remaining cooldown with delay. For example, 60 means about a minute of Update
    /// time outside rewarded videos before the next interstitial can show.
    /// </summary>
    public void DelayInterstitial(float delay)
    {
        _interstitialCoolTime = delay;
    }

    /// <summary>
    /// BGM volume always follows isOn. SFX volume changes only when AudioManager does not report
    /// SFX as muted, so a muted SFX setting is left alone.
    /// </summary>
    private void SetOnOffSound(bool isOn)
	{
		AudioManager.GetSharedInstance().SetBgmVolume(isOn ? 1 : 0);
		
		if (!AudioManager.GetSharedInstance().IsSfxMute())
		{
			AudioManager.GetSharedInstance().SetSfxVolume(isOn ? 1 : 0);
		}
		
	}

	public void ShowVideoAds(VoidCallback finishCallback, VoidCallback closeCallback, VoidCallback failedCallback)
    {
        // When no video is available, nothing is stored or muted, and failedCallback runs
        // synchronously if given.
        if (IronSource.Agent.isRewardedVideoAvailable())
        {
            //진행 중이면 사운드 둘 다 None으로 바꿔놓고 끝나면 원상복귀

            _adFinishCallback = finishCallback;
            _adClosedCallback = closeCallback;
            _adFailedCallback = failedCallback;

			SetOnOffSound(false);
            IronSource.Agent.showRewardedVideo();

            // Stops the interstitial countdown and blocks interstitials until the closed or
            // show-failed event clears this flag.
            _isRewardedPlaying = true;
        }
        else
        {
            if (failedCallback != null)
            {
                failedCallback();
            }
        }
    }

    public void SetOnOffBannerView(bool isOn)
    {
        // true loads a smart banner at the bottom; false destroys the current banner.
        if (isOn)
        {
            IronSource.Agent.loadBanner(IronSourceBannerSize.SMART_BANNER, IronSourceBannerPosition.BOTTOM);
        }
        else
        {
            IronSource.Agent.destroyBanner();
        }
    }

    #region EVENT

    private void RewardedVideoAdOpenedEvent()
    {
        Debug.Log("Video Ads Opend");
    }

    private void RewardedVideoAdClosedEvent()
    {
        Debug.Log("Video Ads Closed");
		
        // Clears the flag, then runs the close callback, then restores sound 0.1 seconds later
        // through DelayOnSound.
        _isRewardedPlaying = false;
        if (_adClosedCallback != null)
        {
            _adClosedCallback();
        }

        StartCoroutine(DelayOnSound());
    }

    IEnumerator DelayOnSound()
	{
        yield return new WaitForSeconds(0.1f);

        SetOnOffSound(true);
	}

    private void RewardedVideoAvailabilityChangedEvent(bool available)
    {
        Debug.Log("Video Ads Availability Changed : " + available);
    }

    private void RewardedVideoAdStartedEvent()
    {
        Debug.Log("Video Ads Started");
    }

    private void RewardedVideoAdEndedEvent()
    {
        Debug.Log("Video Ads Ended");
    }

    /// <summary>
    /// The finish callback runs on the reward event, separately from the closed event; the SDK
    /// decides which of the two comes first.
    /// </summary>
    private void RewardedVideoAdRewardedEvent(IronSourcePlacement placement)
    {
        Debug.Log("Video Ads Rewarded : " + placement.getPlacementName());
        if (_adFinishCallback != null)
        {
            _adFinishCallback();
        }
    }

    private void RewardedVideoAdShowFailedEvent(IronSourceError error)
    {
        Debug.Log("Video Ads Failed : " + error.getErrorCode() + " " + error.getDescription());
        _isRewardedPlaying = false;
        if (_adFailedCallback != null)
        {
            _adFailedCallback();
        }

        // On failure, sound is restored at once instead of after the coroutine delay.
        SetOnOffSound(true);
    }

    private void RewardedVideoAdClickedEvent(IronSourcePlacement placement)
    {
        Debug.Log("unity-script: I got RewardedVideoAdClickedEvent, name = " + placement.getRewardName());
    }

    // 전면광고
    private void InterstitialAdLoadFailedEvent(IronSourceError error)
    {
        Debug.Log("Interstitial Ads Load Failed : " + error.getErrorCode() + " " + error.getDescription());
    }

    private void InterstitialAdShowSucceededEvent()
    {
        Debug.Log("Interstitial Ads Show Successed");
    }

    private void InterstitialAdShowFailedEvent(IronSourceError error)
    {
        Debug.Log("Interstitial Ads Show Failed : " + error.getErrorCode() + " " + error.getDescription());
    }

    private void InterstitialAdClickedEvent()
    {
        Debug.Log("Interstitial Ads Clicked");
    }

    private void InterstitialAdClosedEvent()
    {
        Debug.Log("Interstitial Ads Closed");
        // Requests the next interstitial so it can be ready the next time SetOnInterstitialAd is
        // called.
        IronSource.Agent.loadInterstitial();
    }

    private void InterstitialAdReadyEvent()
    {
        Debug.Log("Interstitial Ads Ready");
    }

    private void InterstitialAdOpenedEvent()
    {
        Debug.Log("Interstitial Ads Opened");
    }

    //BannerEvent
    void BannerAdLoadedEvent()
    {
       Debug.Log("unity-script: I got BannerAdLoadedEvent");
    }
  
    void BannerAdLoadFailedEvent(IronSourceError error)
    {
       Debug.Log("unity-script: I got BannerAdLoadFailedEvent, code: " + error.getCode() + ", description : " + error.getDescription());
    }
  
    void BannerAdClickedEvent()
    {
       Debug.Log("unity-script: I got BannerAdClickedEvent");
    }
  
    void BannerAdScreenPresentedEvent()
    {
       Debug.Log("unity-script: I got BannerAdScreenPresentedEvent");
    }
  
    void BannerAdScreenDismissedEvent()
    {
       Debug.Log("unity-script: I got BannerAdScreenDismissedEvent");
    }
  
    void BannerAdLeftApplicationEvent()
    {
       Debug.Log("unity-script: I got BannerAdLeftApplicationEvent");
    }

#endregion

    private void OnApplicationPause(bool isPaused)
    {
        // Passes the app's pause state on to the SDK.
        IronSource.Agent.onApplicationPause(isPaused);
    }

    private void Update()
	{
        // The countdown runs only outside rewarded videos, so time spent watching one does not
        // count toward the cooldown.
        if (!_isRewardedPlaying)
		{
		    _interstitialCoolTime -= Time.deltaTime;
		}
	}

    /// <summary>
    /// Parameterless callback type used for the finish, close and failure callbacks of
    /// ShowVideoAds.
    /// </summary>
    public delegate void VoidCallback();

}
