// Stand-in for the Google Mobile Ads SDK (and its Unity Ads mediation adapter): a plain stand-in
// with no real ads. Loads succeed; a shown rewarded video or interstitial plays for a few seconds
// of simulated time and raises its events on later frames, never inside the call. Banner calls
// are logged.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize("banner");
        public static readonly AdSize MediumRectangle = new AdSize("medium rectangle banner");

        readonly string _name;

        AdSize(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public static class MobileAds
    {
        /// <summary>
        /// This body is empty: the real SDK sets whether the app pauses on iOS while a full-screen
        /// ad shows, but this call changes nothing.
        /// </summary>
        public static void SetiOSAppPauseOnBackground(bool pause)
        {
        }

        public static void Initialize(string appId)
        {
            EngineHost.Log("[ads] initialized");
        }
    }

    /// <summary>
    /// Load and show behaviour shared by the full-screen ads.
    /// </summary>
    public abstract class FullScreenAd
    {
        internal const float LoadTime = 0.5f;
        internal const float PlayTime = 5f;

        bool _loaded;
        bool _destroyed;

        public event EventHandler<EventArgs> OnAdLoaded;
        /// <summary>
        /// Handlers added here are discarded, so a load failure is never reported, unlike the real
        /// SDK, which raises this event when no ad can be loaded.
        /// </summary>
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

        protected void Load()
        {
            Engine.Schedule(LoadTime, () =>
            {
                if (_destroyed)
                    return;
                _loaded = true;
                Raise(OnAdLoaded, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        protected void Play(string kind, Action whilePlaying)
        {
            _loaded = false;
            EngineHost.Log("[ads] " + kind + " playing");
            Engine.Schedule(0f, () => Raise(OnAdOpening, EventArgs.Empty));
            Engine.Schedule(PlayTime, () =>
            {
                if (whilePlaying != null)
                    whilePlaying();
                Engine.Schedule(0f, () =>
                {
                    EngineHost.Log("[ads] " + kind + " closed");
                    Raise(OnAdClosed, EventArgs.Empty);
                });
            });
        }

        protected void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null && !_destroyed)
                handler(this, args);
        }

        internal void Destroyed()
        {
            _destroyed = true;
        }
    }

    public class RewardBasedVideoAd : FullScreenAd
    {
        static RewardBasedVideoAd _instance = new RewardBasedVideoAd();

        static RewardBasedVideoAd()
        {
            EngineHost.Resetting += () =>
            {
                _instance.Destroyed();
                _instance = new RewardBasedVideoAd();
            };
        }

        public static RewardBasedVideoAd Instance
        {
            get { return _instance; }
        }

        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Load();
        }

        public void Show()
        {
            Engine.Schedule(0f, () => Raise(OnAdStarted, EventArgs.Empty));
            // The reward is always Type "reward" with Amount 1, whereas the real SDK passes the
            // values configured for the ad unit.
            Play("rewarded video", () => Raise(OnAdRewarded, new Reward { Type = "reward", Amount = 1 }));
        }
    }

    public class InterstitialAd : FullScreenAd
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            Load();
        }

        public void Show()
        {
            Play("interstitial", null);
        }

        public void Destroy()
        {
            Destroyed();
        }
    }

    public class BannerView
    {
        readonly AdSize _size;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            _size = adSize;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad { add { } remove { } }
        public event EventHandler<EventArgs> OnAdOpening { add { } remove { } }
        public event EventHandler<EventArgs> OnAdClosed { add { } remove { } }
        public event EventHandler<EventArgs> OnAdLeavingApplication { add { } remove { } }

        public void LoadAd(AdRequest request)
        {
            Engine.Schedule(FullScreenAd.LoadTime, () =>
            {
                if (OnAdLoaded != null)
                    OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public void Show()
        {
            EngineHost.Log("[ads] " + _size + " shown");
        }

        public void Hide()
        {
            EngineHost.Log("[ads] " + _size + " hidden");
        }

        public void Destroy()
        {
            EngineHost.Log("[ads] " + _size + " destroyed");
        }
    }
}

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public static class UnityAds
    {
        /// <summary>
        /// This body is empty, while the real adapter passes the consent on to Unity Ads.
        /// </summary>
        public static void SetGDPRConsentMetaData(bool consent)
        {
        }
    }
}
