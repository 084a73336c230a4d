/*
 * Reports app conversions to the Google Ads conversion endpoint on Android through a Java plugin
 * class. Init runs once, hands the current Unity activity to the plugin, and asks it for the
 * advertising id and the tracking flag; the answers arrive through ReturnGetId and
 * ReturnGetTrackingEnabled. Once both have arrived, a default conversion is sent until one
 * succeeds, after which a PlayerPrefs flag stops any resend. Purchases can then be reported with
 * the same parameters. The instance is created lazily through Factory.
 */
using UnityEngine;
using System.Collections;
using System;

public class PluginsControl : MonoBehaviour {
    public delegate void ResultDelegate(bool result);

    private bool isInit = false;

    //Adwords
    private string trakingId = string.Empty;
    private string bundleId = string.Empty;
    private string adsId = string.Empty;
    private string conversionLabel = string.Empty; //사용안함

    private bool isSendAdWords = false;
    private bool isTrackingEnabled = false;

    private static PluginsControl inst = null;
    private static System.Object lockObj = new System.Object();

    /// <summary>
    /// Later calls are ignored, so the bundle and tracking ids from the first call stay in effect.
    /// </summary>
    private void InitData(string _bundleId, string _trakingId, string _conversionLabel) {
        if (isInit == false) {
            isInit = true;

            bundleId = _bundleId;
            trakingId = _trakingId;
            conversionLabel = _conversionLabel;

            InitDataAdwords();
        }
    }

    #region Adwords
    AndroidJavaClass adwordsPlugins;

    private void InitDataAdwords() {
        SetAdwordsPlugins();
        SetAdwordsInfo();
    }

    //Adwords를 초기화합니다.
    private void SetAdwordsPlugins() {
        if (adwordsPlugins == null) {
            AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject obj_Activity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            adwordsPlugins = new AndroidJavaClass("com.jalteren.adwordsplugins.AdwordsPlugins");
            adwordsPlugins.CallStatic("SetActivity", obj_Activity);
        }
    }

    //Adwords 정보를 가져옵니다.
    private void SetAdwordsInfo() {
        // These calls only start the requests; the values are delivered later through the Return
        // methods.
        Inst.adwordsPlugins.CallStatic("GetAdsId", string.Empty);
        Inst.adwordsPlugins.CallStatic("GetTrackingEnabled", string.Empty);
    }

    //Adwords Id를 인식했을때 실행됩니다.
    protected void ReturnGetId(string id) {
        // An empty id is ignored, which leaves the info incomplete, so no conversion is sent.
        if (id.Length == 0) return;

        isReturnGetId = true;
        adsId = id;
        SendAdwordsDefault();
    }

    //Adwords 추적 여부를 인식했을때 실행됩니다.
    protected void ReturnGetTrackingEnabled(string result) {
        if (result.Length == 0) return;

        isReturnGetTrackingEnabled = true;

        // The match is case-sensitive: only the exact string true enables tracking, and True
        // counts as false.
        if (result.Equals("true")) {
            isTrackingEnabled = true;
        }
        else {
            isTrackingEnabled = false;
        }

        SendAdwordsDefault();
    }

    //Adwords 기본 전환을 기록합니다.
    private void SendAdwordsDefault() {
        // Whichever Return method arrives second passes the IsSetAdwordsInfo check and sends. The
        // stored flag prevents a resend after a success.
        isSendAdWords = PlayerPrefs.GetInt("SendAdwordsDefault") == 1 ? true : false;
        if (isSendAdWords == false && IsSetAdwordsInfo()) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // lat is 1 when the plugin reported tracking enabled and 0 otherwise.
            sb.AppendFormat("https://www.googleadservices.com/pagead/conversion/{0}/?bundleid={1}&rdid={2}&idtype=advertisingid&lat={3}&remarketing_only=1", trakingId, bundleId, adsId, isTrackingEnabled ? 1 : 0);

            StartCoroutine(SendApi(sb.ToString(), CallbackSendAdwordsDefault));
        }
    }

    /// <summary>
    /// Only a successful request sets the flag, so after a failure the conversion is tried again
    /// the next time a Return method completes the info.
    /// </summary>
    private void CallbackSendAdwordsDefault(bool result) {
        if (result) {
            isSendAdWords = true;
            PlayerPrefs.SetInt("SendAdwordsDefault", isSendAdWords ? 1 : 0);
        }
    }

    //Adwords 구매를 기록합니다.
    private void AdwordsPurchase() {
        // Purchases are sent every time, with no stored flag, but nothing is sent until both
        // plugin values have arrived.
        if (IsSetAdwordsInfo()) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendFormat("https://www.googleadservices.com/pagead/conversion/{0}/?bundleid={1}&rdid={2}&idtype=advertisingid&lat={3}&remarketing_only=1&data.action_name=purchase", trakingId, bundleId, adsId, isTrackingEnabled ? 1 : 0);

            StartCoroutine(SendApi(sb.ToString()));
        }
    }

    private bool isReturnGetId = false;
    private bool isReturnGetTrackingEnabled = false;

    private bool IsSetAdwordsInfo() {
        return isReturnGetId && isReturnGetTrackingEnabled;
    }

    IEnumerator SendApi(string path, ResultDelegate _resultDelegate = null) {
        Debug.Log(path);

        WWW www = new WWW(path);
        // Polls about once per frame until the request finishes, then treats a missing error as
        // success.
        while (!www.isDone) {
            yield return new WaitForSeconds(Time.deltaTime);
        }
        
        bool result = false;
        if (www.isDone && www.error == null) {
            result = true;
        }

        if (_resultDelegate != null) {
            _resultDelegate(result);
        }

        www.Dispose();
    }
    #endregion

    public static void Init(string _bundleId, string _trakingId, string _conversionLabel) {
        Inst.InitData(_bundleId, _trakingId, _conversionLabel);
    }

    public static void SendAdwordsPurchase() { //adwords 전환
        Inst.AdwordsPurchase();
    }

    /// <summary>
    /// Returns an empty string until the plugin has delivered an id.
    /// </summary>
    public static string GetAdId() {
        return Inst.adsId;
    }

    #region Property
    private static PluginsControl Inst {
        get {
            if (inst == null) {
                lock(lockObj) {
                    if (inst == null) {
                        inst = Factory.MakePluginsControlDontDestroy();
                    }
                }
            }
            return inst;
        }
    }
    #endregion
}
