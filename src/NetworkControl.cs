/*
 * A lazily created client for a ranking server: each public static sender packs fields into a
 * JsonData object and posts it to a script under the fixed base path. Init starts a one-time check
 * that registers the device when the stored UID is 0. The reply sets the UID and the Tapjoy user
 * id, then triggers the event check. Most senders go through SendChecking, which refuses to send
 * while the UID is still 0 and reports that as an error. Each request goes to a fresh NetworkLib
 * object created as a child of this one, which posts the data and calls the result or error
 * delegate.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class NetworkControl : MonoBehaviour {
    /// <summary>
    /// Sent as VER only with score reports.
    /// </summary>
    private static int version = 30;

    /// <summary>
    /// Filled on first access to Inst; lockObj guards that creation.
    /// </summary>
    private static NetworkControl inst = null;
	private static System.Object lockObj = new System.Object();

    public static void Init() {
        Inst.InitData();
    }

    /// <summary>
    /// Keeps Init idempotent, so repeated calls start only one UID check.
    /// </summary>
    private bool isInit = false;
    private string mainPath = "https://ranking.example/001_runningdog/";

    private void Recv_Regist(JsonData item) {
        // Registration succeeded. The server's UID is stored first so later SendChecking calls can
        // pass.
        long uid = (long)item["UID"];
        DataControl.SetUID(uid);
        TapjoyUnity.Tapjoy.SetUserID("" + uid);
        DataControl.CheckEvent();
    }

    /// <summary>
    /// Runs the check again, which sends another registration whenever the UID is still 0.
    /// </summary>
    private void Recv_Regist_Error() {
        StartCoroutine(CheckUID());
    }

    #region Public Static Method
    /// <summary>
    /// Sends the current run's score with the character, play count, point total and continue flag
    /// from DataControl. The caller says whether the score is a new best and which level was
    /// reached.
    /// </summary>
    public static void Send_Score(bool bBestScore, int levelInfo, NetworkLib.ResultDelegateJsonData resultDelegate) { //스코어
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["SCORE"] = DataControl.Score;
        jd["DOG_INDEX"] = DataControl.SelectChar;
        jd["COUNT"] = DataControl.PlayCount;
        jd["BEST"] = bBestScore;
        jd["POINT"] = DataControl.Point;
        jd["CONTINUE"] = DataControl.IsContinue;
        jd["LEVEL"] = levelInfo;
        jd["VER"] = version;
        Inst.SendChecking("score.php", jd, resultDelegate);
    }

    /// <summary>
    /// Both delegates are optional; without them the reply and any failure are ignored.
    /// </summary>
    public static void Send_HighScore(int score, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //하이스코어
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["SCORE"] = score;
        Inst.SendChecking("highscore_fix.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Get_Ranking(NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) { //랭킹가져오기
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        Inst.SendChecking("get_ranking.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Facebook(NetworkLib.ResultDelegateJsonData resultDelegate) { //페이스북ID셋
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["FB_ID"] = FacebookControl.GetUserId();
        jd["FB_NAME"] = FacebookControl.GetName(FacebookControl.GetUserId());
        Inst.SendChecking("facebook_set.php", jd, resultDelegate);
    }

    public static void Send_Facebook_Delete(NetworkLib.ResultDelegateJsonData resultDelegate) { //페이스북ID삭제
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        Inst.SendChecking("facebook_delete.php", jd, resultDelegate);
    }

    public static void Send_Facebook_Info(string FB_ID, NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) { //페이스북 인포
        JsonData jd = new JsonData();
        jd["FB_ID"] = FB_ID;
        jd["MY_FB_ID"] = FacebookControl.GetUserId();
        Inst.SendChecking("facebook_info.php", jd, resultDelegate, errorDelegate);
    }

    /// <summary>
    /// Posts the store name and purchase payload for the stored UID.
    /// </summary>
    public static void Send_Restore_Dog_Ios(string store, string payload, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //도그복구
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["STORE"] = store;
        jd["PAYLOAD"] = payload;
        Inst.SendChecking("restoredogios.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Buy_Dog(string store, string productId, string orderId, string signedData, string signature, NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) { //도그구매
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["STORE"] = store;
        jd["PRODUCTID"] = productId;
        jd["ORDERID"] = orderId;
        jd["SIGNEDDATA"] = signedData;
        jd["SIGNATURE"] = signature;
        Inst.SendChecking("buydog.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Buy_Dog_Ios(string store, string payload, NetworkLib.ResultDelegateJsonData resultDelegate, NetworkLib.ResultDelegate errorDelegate) { //도그구매
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["STORE"] = store;
        jd["PAYLOAD"] = payload;
        Inst.SendChecking("buydogios.php", jd, resultDelegate, errorDelegate);
    }

    /// <summary>
    /// Counts how many of the iCharCount characters are usable and reports that number without
    /// waiting for a reply.
    /// </summary>
    public static void Send_Set_Char_Count() { //추가p
        int count = 0;
        for (int i = 0; i < DataControl.iCharCount; i++) {
            if (DataControl.GetUsableChar(i) == true) {
                count++;
            }
        }
                
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["DATA"] = count;
        Inst.SendChecking("set_char_count.php", jd);
    }

    /// <summary>
    /// Nothing is sent unless the Facebook session is logged in.
    /// </summary>
    public static void Send_Set_Friend_Count() {
        if (!FacebookControl.IsLoggedIn()) {
            return;
        }

        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["DATA"] = DataControl.FriendList.Count;
        Inst.SendChecking("set_friend_count.php", jd);
    }

    public static void Send_Set_Gacha_Count() {
        JsonData jd = new JsonData();
        jd["UID"] = DataControl.GetUID();
        jd["DATA"] = DataControl.GachaCount;
        Inst.SendChecking("set_gacha_count.php", jd);
    }

    /// <summary>
    /// Uses the UID passed in rather than the stored one, as do the event senders below.
    /// SendChecking still requires the stored UID to be nonzero.
    /// </summary>
    public static void Send_Set_Tapjoy(string uid, int chargePoint, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //텝죠이포인트
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        jd["POINT"] = chargePoint;
        Inst.SendChecking("set_tapjoy.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Get_Event(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //이벤트
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        Inst.SendChecking("get_event.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Set_GiftEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //이벤트보낸거
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        Inst.SendChecking("set_gift_event.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Set_SpecialEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //특별EVENT
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        Inst.SendChecking("set_special_event.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Set_TimeEvent(string uid, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //타임EVENT
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        Inst.SendChecking("set_time_event.php", jd, resultDelegate, errorDelegate);
    }

    /// <summary>
    /// Uses Send directly, so it works before a UID exists. It sends the OS code from GetOS: 0 for
    /// Android, 1 for iOS, 2 for anything else.
    /// </summary>
    public static void Send_Get_Ad_Type(NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //광고종류
        JsonData jd = new JsonData();
        jd["OS"] = NetworkLib.GetOS();
        Inst.Send("get_ad_type.php", jd, resultDelegate, errorDelegate);
    }

    public static void Send_Set_AdsId(string uid, string adsId, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) { //애드아이디
        JsonData jd = new JsonData();
        jd["UID"] = uid;
        jd["ADID"] = adsId;
        Inst.SendChecking("set_adid.php", jd, resultDelegate, errorDelegate);
    }
    #endregion

    #region Private Method
    private void InitData() {
        if (isInit == false) {
            isInit = true;
            StartCoroutine(CheckUID());
        }
    }

    /// <summary>
    /// Runs as a coroutine so the registration error callback can restart it. Each run sends at
    /// most one registration and yields once.
    /// </summary>
    IEnumerator CheckUID() {
        if (DataControl.GetUID() == 0) {
            Send_Regist();
        }
        yield return null;
    }

    /// <summary>
    /// Bypasses SendChecking because registering is how a UID of 0 gets replaced.
    /// </summary>
    private void Send_Regist() {
        JsonData jd = new JsonData();
        jd["OS"] = NetworkLib.GetOS();
        Inst.Send("regist.php", jd, new NetworkLib.ResultDelegateJsonData(Recv_Regist), new NetworkLib.ResultDelegate(Recv_Regist_Error));
    }

    /// <summary>
    /// Guard for endpoints that need an account. With UID 0 the error delegate runs immediately,
    /// nothing is sent, and the result delegate is never called.
    /// </summary>
    private void SendChecking(string path, JsonData data, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
        if (DataControl.GetUID() == 0) {
            if (errorDelegate != null) {
                errorDelegate();
            }
            return;
        }
        Send(path, data, resultDelegate, errorDelegate);
    }

    /// <summary>
    /// Each call gets its own NetworkLib child, which destroys itself once its request has
    /// finished. If the prefab could not be made, the error delegate runs instead.
    /// </summary>
    private void Send(string path, JsonData data, NetworkLib.ResultDelegateJsonData resultDelegate = null, NetworkLib.ResultDelegate errorDelegate = null) {
        GameObject go = PrefabControl.MakeNetworkLib(transform);
        if (go != null) {
            // The full URL is the fixed base path plus the script name, for example the base
            // followed by score.php.
            go.GetComponent<NetworkLib>().Send(mainPath + path, data, resultDelegate, errorDelegate);
        }
        else {
            DestroyObject(go);
            if (errorDelegate != null) {
                errorDelegate();
            }
        }
    }
    #endregion

    #region Property
    /// <summary>
    /// Double-checked lazy creation: the Factory object is built once, and every static sender
    /// reaches the instance through here.
    /// </summary>
    private static NetworkControl Inst {
        get {
            if (inst == null) {
				lock(lockObj) {
                    if (inst == null) {
                        inst = Factory.MakeNetworkControlDontDestroy();
					}
				}
			}
            return inst;
        }
    }
    #endregion
}
