// Stand-in for the Audience Network SDK (AudienceNetwork.AdView and Utility.AdUtility): no ads are
// fetched. LoadAd answers on the next frame, with AdViewDidFailWithError while a test has set
// FailLoads; what is shown is logged. The SDK's delegates and AdSize are src/AudienceNetwork's.
using System.Collections.Generic;
using UnityEngine;

namespace AudienceNetwork
{
    public class AdView
    {
        public static bool FailLoads;
        public static readonly List<AdView> Views = new List<AdView>();
        public FBAdViewBridgeCallback AdViewDidLoad;
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError;
        public bool IsShown { get; private set; }

        public AdView(string placementId, AdSize size) { }
        public void Register(GameObject gameObject) { }

        public void LoadAd()
        {
            Views.Add(this);
            bool fail = FailLoads;
            Engine.NextFrame(() =>
            {
                if (!Views.Contains(this)) return;
                if (fail) AdViewDidFailWithError("stand-in load failure");
                else AdViewDidLoad();
            });
        }

        public void Show(double y) { IsShown = true; Engine.Log("audience network banner shown at " + y); }
        public void Dispose() { IsShown = false; Views.Remove(this); Engine.Log("audience network banner disposed"); }
    }
}

namespace AudienceNetwork.Utility
{
    public static class AdUtility
    {
        /// <summary>Screen pixels to density-independent units.</summary>
        public static double convert(double deviceSize) { return deviceSize / (Screen.dpi / 160.0); }
    }
}
