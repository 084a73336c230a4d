/*
 * Interstitial ad callback delegates; the internal variants take an integer unique id before the
 * optional error string.
 */
namespace AudienceNetwork {
    public delegate void FBInterstitialAdBridgeErrorCallback(string error);
    public delegate void FBInterstitialAdBridgeCallback();

    internal delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);
}
