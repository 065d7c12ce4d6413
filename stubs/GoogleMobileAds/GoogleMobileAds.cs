// Stand-in for AdMob (GoogleMobileAds.Api): every ad loads at once (or fails to, where a test asks); a shown ad is blank, reported to the host, and closes at once.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Only logs; nothing starts up.
        /// </summary>
        public static void Initialize(string appId) => Debug.Log("[ads] initialized " + appId);
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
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

    public abstract class Ad
    {
        protected bool loaded;

        // Loads that are to fail, as when no ad is to be had: a test's own call sets it.
        public static int failingLoads;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        protected void Load()
        {
            if (failingLoads > 0)
            {
                failingLoads--;
                OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                return;
            }
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        protected void Open(string _kind)
        {
            loaded = false;
            Host.Report(_kind + " shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
        }

        protected void Close() => OnAdClosed?.Invoke(this, EventArgs.Empty);

        public void Destroy() => loaded = false;
    }

    public class BannerView : Ad
    {
        /// <summary>
        /// The ad unit, size and position are ignored and no banner is drawn.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
        public void LoadAd(AdRequest request) => Load();
    }

    public class InterstitialAd : Ad
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();

        public void Show()
        {
            if (!loaded) return;
            Open("interstitial");
            Close();
        }
    }

    public class RewardBasedVideoAd : Ad
    {
        static RewardBasedVideoAd instance;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            Host.resets.Add(() => { instance = null; failingLoads = 0; });
        }

        public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();

        public void LoadAd(AdRequest request, string adUnitId) => Load();

        public void Show()
        {
            if (!loaded) return;
            Open("rewarded video");
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            // The reward comes at once with a fixed type and amount, unlike AdMob, which rewards
            // only after the video is watched and takes both from the ad unit's settings.
            OnAdRewarded?.Invoke(this, new Reward { Type = "continue", Amount = 1 });
            Close();
        }
    }
}
