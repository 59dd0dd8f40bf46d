// Stand-in for Google Mobile Ads: loads answer OnAdLoaded on the next frame; Show raises opening, the reward where there is one, then closed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdSize
    {
        public AdSize(int width, int height) { Width = width; Height = height; }
        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>The load and show cycle shared by every ad kind.</summary>
    public abstract class StandInAd
    {
        /// <summary>The stand-in's own switch (tests): loads fail while it is set.</summary>
        public static bool FailLoads;

        bool loaded;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load()
        {
            EngineLoop.NextFrame(() =>
            {
                if (FailLoads)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>
        /// All three events fire before Show returns; in the SDK, closed comes once the user
        /// dismisses the ad.
        /// </summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ads: showing " + GetType().Name);
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Rewarded();
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        protected virtual void Rewarded() { }
    }

    /// <summary>The rewarded video: the reward is raised between opening and closed.</summary>
    public class RewardBasedVideoAd : StandInAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) { Load(); }

        protected override void Rewarded()
        {
            // The reward here is always 1 of type coins; the SDK gives what the ad unit is set up
            // with.
            if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "coins", Amount = 1 });
        }
    }

    public class InterstitialAd : StandInAd
    {
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { Load(); }
        public void Destroy() { }
    }

    public class BannerView : StandInAd
    {
        public BannerView(string adUnitId, AdSize adSize, int x, int y) { }
        public void LoadAd(AdRequest request) { Load(); }
        /// <summary>
        /// Hide and Destroy do nothing here; the SDK hides or removes the banner.
        /// </summary>
        public void Hide() { }
        public void Destroy() { }
    }
}
