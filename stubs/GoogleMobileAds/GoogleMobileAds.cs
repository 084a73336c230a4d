// Stand-in for the AdMob SDK (GoogleMobileAds.Api): no ads are fetched. A load answers on the next
// frame with OnAdLoaded, or OnAdFailedToLoad while a test has set FailLoads; what is shown is logged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    /// <summary>What BannerView and InterstitialAd share: the load answer and the shown state.</summary>
    public abstract class AdBase
    {
        public static bool FailLoads;
        public static readonly List<AdBase> Views = new List<AdBase>();
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<EventArgs> OnAdFailedToLoad;
        public bool IsShown { get; private set; }
        protected string kind;

        public void LoadAd(AdRequest request)
        {
            if (!Views.Contains(this)) Views.Add(this);
            bool fail = FailLoads;
            Engine.NextFrame(() =>
            {
                if (!Views.Contains(this)) return;
                EventHandler<EventArgs> handler = fail ? OnAdFailedToLoad : OnAdLoaded;
                if (handler != null) handler(this, EventArgs.Empty);
            });
        }
        public void Show() { IsShown = true; Engine.Log("admob " + kind + " shown"); }
        public void Hide() { IsShown = false; Engine.Log("admob " + kind + " hidden"); }
        public void Destroy() { IsShown = false; Views.Remove(this); Engine.Log("admob " + kind + " destroyed"); }
    }

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { kind = "banner"; }
    }

    public class InterstitialAd : AdBase
    {
        public InterstitialAd(string adUnitId) { kind = "interstitial"; }
    }
}
