/*
 * Ad view callback delegates; the internal variants add an integer unique id before the optional
 * error string.
 */
namespace AudienceNetwork {
    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBAdViewBridgeCallback();

    internal delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
    internal delegate void FBAdViewBridgeExternalCallback(int uniqueId);
}
