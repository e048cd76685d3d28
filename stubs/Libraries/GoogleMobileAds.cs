// Stand-in for the Google Mobile Ads service: an interstitial ad loads at once, and showing it
// opens it and closes it two seconds later. Each request and showing is printed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) { Debug.Log("Ads initialized for " + appId); }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; }
        public double Amount { get; }
    }

    public class AdRequest
    {
        internal readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public class Builder
        {
            readonly AdRequest request = new AdRequest();
            public Builder AddExtra(string key, string value) { request.extras[key] = value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request)
        {
            Debug.Log("Ad request for " + adUnitId + " with " + string.Join(", ", request.extras.Select(p => p.Key + "=" + p.Value)));
            loaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return loaded; }

        // A destroyed ad is gone: it no longer counts as loaded, so it cannot be shown.
        public void Destroy() { loaded = false; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Ad showing: " + adUnitId);
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Engine.After(2f, () => { if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty); });
        }
    }
}
