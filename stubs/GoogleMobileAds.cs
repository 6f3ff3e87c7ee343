// Stand-in for the ad service's GoogleMobileAds.Api: serves no real ads, prints what it loads and shows.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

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
        public static void Initialize(string appId)
        {
            Debug.Log("[Ads] initialized with app id " + appId);
        }
    }

    public class BannerView
    {
        private readonly string _unitId;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public BannerView(string unitId, AdSize size, AdPosition position)
        {
            _unitId = unitId;
            Debug.Log("[Ads] banner created at the " + position.ToString().ToLower());
        }

        /// <summary>
        /// Always succeeds at once, raising OnAdLoaded before returning; the real SDK loads over
        /// the network and may raise OnAdFailedToLoad, which no banner here ever raises.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Debug.Log("[Ads] banner loaded (" + _unitId + ")");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Show()
        {
            Debug.Log("[Ads] banner shown");
        }

        public void Hide()
        {
            Debug.Log("[Ads] banner hidden");
        }

        public void Destroy()
        {
            Debug.Log("[Ads] banner destroyed");
        }
    }

    public class InterstitialAd
    {
        private readonly string _unitId;
        private bool _loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string unitId)
        {
            _unitId = unitId;
        }

        public void LoadAd(AdRequest request)
        {
            _loaded = true;
            Debug.Log("[Ads] interstitial loaded (" + _unitId + ")");
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        /// <summary>
        /// Shows no ad and raises OnAdClosed before returning, as though the user closed it at
        /// once.
        /// </summary>
        public void Show()
        {
            if (!_loaded)
            {
                Debug.Log("[Ads] interstitial not loaded, nothing shown");
                return;
            }
            _loaded = false;
            Debug.Log("[Ads] interstitial shown and closed");
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        public void Destroy()
        {
            _loaded = false;
            Debug.Log("[Ads] interstitial destroyed");
        }
    }

    public class RewardBasedVideoAd
    {
        // Set by tests: the next shown videos are closed before their end, so no reward is granted.
        public static bool ClosesEarly;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        private bool _loaded;

        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string unitId)
        {
            _loaded = true;
            Debug.Log("[Ads] rewarded video loaded (" + unitId + ")");
        }

        public bool IsLoaded()
        {
            return _loaded;
        }

        public void Show()
        {
            if (!_loaded)
            {
                Debug.Log("[Ads] rewarded video not loaded, nothing shown");
                return;
            }
            _loaded = false;
            if (ClosesEarly)
            {
                Debug.Log("[Ads] rewarded video shown, closed early");
            }
            else
            {
                Debug.Log("[Ads] rewarded video shown, watched to the end");
                // The reward type and amount are fixed here rather than taken from the ad unit's
                // settings.
                OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            }
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
