/*
 * Wraps the Tapjoy SDK behind static calls on a persistent instance. Init stores a connect
 * callback and subscribes handlers for connect, placement and currency events; a successful
 * connect creates the placement. Show requests placement content and ends through
 * ExcuteResultDelegate when nothing is available, a request fails or content is dismissed.
 * GetPoint reads the currency balance, spends all of it and reports the amount spent, or 0 on a
 * failure or a zero balance. IsShow and IsGetPoint report whether each flow is still pending.
 */
using UnityEngine;
using TapjoyUnity;

public class TapjoyControl : MonoBehaviour
{
    private static TapjoyControl inst = null;
    private static System.Object lockObj = new System.Object();

    /// <summary>
    /// One pending callback per kind; a new call replaces the previous one, except a balance check
    /// made while another is in flight.
    /// </summary>
    private ResultDelegate resultDelegate;
    private ResultDelegateBool resultDelegateBool;
    private ResultDelegateInt resultDelegateInt;

    /// <summary>
    /// isShow is set by ShowContent and cleared in ExcuteResultDelegate; isGetPoint is set by
    /// GetCurrencyBalance and cleared in ExcuteResultDelegateInt.
    /// </summary>
    private bool isShow;
    private bool isGetPoint;
    private TJPlacement tapjoyPlacement;
    /// <summary>
    /// Holds the amount requested to spend. The spend response handler ignores its balance argument
    /// and reports this stored amount instead.
    /// </summary>
    private IntEncrypt spendCurrency;
    private bool isCheckCurrency;


    public static void Init(ResultDelegateBool _resultDelegate = null)
    {
        Inst.InitData(_resultDelegate);
    }
    public static void Show(ResultDelegate _resultDelegate = null)
    {
        Inst.ShowContent(_resultDelegate);
    }
    public static void GetPoint(ResultDelegateInt _resultDelegate = null)
    {
        Inst.GetCurrencyBalance(_resultDelegate);
    }

    public static bool IsShow()
    {
        return Inst.isShow;
    }
    public static bool IsGetPoint()
    {
        return Inst.isGetPoint;
    }



    private void InitData(ResultDelegateBool _resultDelegate = null)
    {
        resultDelegateBool = _resultDelegate;
        // Handlers are added with += on each call, so calling Init again registers them again and
        // each event then runs every handler more than once.
        spendCurrency = new IntEncrypt(0, "SpendCurrency", false);


        Tapjoy.OnConnectSuccess += HandleConnectSuccess;
        Tapjoy.OnConnectFailure += HandleConnectFailure;
        Tapjoy.OnGetCurrencyBalanceResponse += HandleGetCurrencyBalanceResponse;
        Tapjoy.OnGetCurrencyBalanceResponseFailure += HandleGetCurrencyBalanceResponseFailure;
        Tapjoy.OnEarnedCurrency += HandleEarnedCurrency;
        Tapjoy.OnSpendCurrencyResponse += HandleSpendCurrencyResponse;
        Tapjoy.OnSpendCurrencyResponseFailure += HandleSpendCurrencyResponseFailure;
        Debug.Log("Add Tapjoy Handler");

        TJPlacement.OnRequestSuccess += HandlePlacementRequestSuccess;
        TJPlacement.OnRequestFailure += HandlePlacementRequestFailure;
        TJPlacement.OnContentShow += HandlePlacementContentShow;
        TJPlacement.OnContentDismiss += HandlePlacementContentDismiss;
        TJPlacement.OnContentReady += HandlePlacementContentReady;
        Debug.Log("Add TJPlacement Handler");
    }

    private void ShowContent(ResultDelegate _resultDelegate = null)
    {
        // isShow is set before the request because RequestContent can call ExcuteResultDelegate
        // synchronously, which clears it.
        isShow = true;
        resultDelegate = _resultDelegate;
        RequestContent();
    }

    private void MakePlacement()
    {
        Debug.Log("TapjoyControl MakePlacement");
        tapjoyPlacement = TJPlacement.CreatePlacement("minovia");
        if (tapjoyPlacement == null)
        {
            Debug.Log("tapjoyPlacement == null");
        }
    }

    private void RequestContent()
    {
        // The placement exists only after HandleConnectSuccess, so before that, or while
        // disconnected, the callback fires immediately.
        if(tapjoyPlacement != null && Tapjoy.IsConnected)
        {
            tapjoyPlacement.RequestContent();
        }
        else
        {
            ExcuteResultDelegate();
        }
    }

    private void GetCurrencyBalance(ResultDelegateInt _resultDelegate = null)
    {
        // isCheckCurrency blocks a second balance check while one is in flight; overlapping calls
        // get 0 straight away and leave the pending callback in place.
        if (isCheckCurrency)
        {
            if (_resultDelegate != null) _resultDelegate(0);
            return;
        }

        // When Tapjoy is not connected, isCheckCurrency stays false and the callback gets 0
        // synchronously.
        isGetPoint = true;
        resultDelegateInt = _resultDelegate;

        if (Tapjoy.IsConnected)
        {
            isCheckCurrency = true;
            Tapjoy.GetCurrencyBalance();
        }
        else
        {
            ExcuteResultDelegateInt(0);
        }
    }

    private void SpendCurrency(int currency)
    {
        if (Tapjoy.IsConnected)
        {
            // If the balance is 120, 120 is stored here and spent. On success the GetPoint
            // callback receives 120, and on failure it receives 0.
            spendCurrency.Set(currency);
            Tapjoy.SpendCurrency(currency);
        }
        else
        {
            // If the connection drops between the balance reply and this spend, the flow still
            // ends and reports 0.
            EndGetCurrency(0);
        }
    }






    public void HandleConnectSuccess()
    {
        Debug.Log("Tapjoy Connect Success");

        // The placement is created only here, so a Show made before a successful connect ends at
        // once.
        MakePlacement();

        ExcuteResultDelegateBool(true);
    }
    public void HandleConnectFailure()
    {
        Debug.Log("Tapjoy Connect Failure");

        ExcuteResultDelegateBool(false);
    }


    void HandlePlacementRequestSuccess(TJPlacement placement)
    {
        Debug.Log("HandlePlacementRequestSuccess : " + placement.GetName());

        // Without offer content no content-ready event follows, so the request ends here.
        if (!placement.IsContentAvailable()) ExcuteResultDelegate();
    }
    void HandlePlacementRequestFailure(TJPlacement placement, string error)
    {
        Debug.Log("HandlePlacementRequestFailure  : " + error);

        ExcuteResultDelegate();
    }
    void HandlePlacementContentReady(TJPlacement placement)
    {
        Debug.Log("HandlePlacementContentReady");

        // If the ready event arrives without showable content, the flow ends; otherwise it ends
        // later, on dismiss.
        if (placement.IsContentReady())
        {
            placement.ShowContent();
        }
        else
        {
            ExcuteResultDelegate();
        }
    }
    void HandlePlacementContentShow(TJPlacement placement)
    {
        // Showing does not end the flow; only dismissal does.
        Debug.Log("HandlePlacementContentShow");
    }
    void HandlePlacementContentDismiss(TJPlacement placement)
    {
        Debug.Log("HandlePlacementContentDismiss");

        ExcuteResultDelegate();
    }



    public void HandleGetCurrencyBalanceResponse(string currencyName, int balance)
    {
        Debug.Log("HandleGetCurrencyBalanceResponse: currencyName: " + currencyName + ", balance: " + balance);

        // A zero or negative balance finishes with 0 and nothing is spent.
        if (balance > 0) SpendCurrency(balance);
        else EndGetCurrency(0);
    }

    public void HandleGetCurrencyBalanceResponseFailure(string error)
    {
        Debug.Log("HandleGetCurrencyBalanceResponseFailure: " + error);

        EndGetCurrency(0);
    }

    /// <summary>
    /// Earned currency is only logged and never reported to a callback.
    /// </summary>
    public void HandleEarnedCurrency(string currencyName, int amount)
    {
        Debug.Log("HandleEarnedCurrency: currencyName: " + currencyName + ", amount: " + amount);
    }

    public void HandleSpendCurrencyResponse(string currencyName, int balance)
    {
        Debug.Log("HandleSpendCurrencyResponse: currencyName: " + currencyName + ", balance: " + balance);

        EndGetCurrency(spendCurrency.Get());
    }

    public void HandleSpendCurrencyResponseFailure(string error)
    {
        Debug.Log("HandleSpendCurrencyResponseFailure: " + error);

        EndGetCurrency(0);
    }

    private void EndGetCurrency(int value)
    {
        // The flag is cleared before the callback so that the callback can start another GetPoint.
        isCheckCurrency = false;
        ExcuteResultDelegateInt(value);
    }




    private void ExcuteResultDelegate()
    {
        // isShow is cleared before the callback runs, so IsShow is false inside it.
        isShow = false;
        if (resultDelegate != null) resultDelegate();
    }
    private void ExcuteResultDelegateBool(bool result)
    {
        if (resultDelegateBool != null) resultDelegateBool(result);
    }
    private void ExcuteResultDelegateInt(int value)
    {
        isGetPoint = false;
        if (resultDelegateInt != null) resultDelegateInt(value);
    }




    public delegate void ResultDelegate();
    public delegate void ResultDelegateBool(bool result);
    public delegate void ResultDelegateInt(int value);




    private static TapjoyControl Inst
    {
        get
        {
            if (inst == null)
            {
                lock (lockObj)
                {
                    if (inst == null)
                    {
                        // No handlers are subscribed here. Events are handled only after Init has
                        // run InitData.
                        inst = Factory.MakeTapjoyControlDontDestroy();
                    }
                }
            }
            return inst;
        }
    }
}
