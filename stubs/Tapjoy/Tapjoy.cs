// Stand-in for the Tapjoy SDK (TapjoyUnity): no offerwall or account. It connects by itself on the
// frame after the game first listens for the connection, as the SDK's auto-connect does. The
// currency balance starts at 0 and only a test's Earn adds to it; spending takes from it. The balance
// is answered on the next frame, as a reply from the network would be.
using System;
using UnityEngine;

namespace TapjoyUnity
{
    public static class Tapjoy
    {
        static Action onConnectSuccess;
        static int balance;

        public static bool IsConnected { get; private set; }

        public static event Action OnConnectSuccess
        {
            add
            {
                if (onConnectSuccess == null && !IsConnected) Engine.NextFrame(Connect);
                onConnectSuccess += value;
            }
            remove { onConnectSuccess -= value; }
        }
        public static event Action OnConnectFailure;
        public static event Action<string, int> OnGetCurrencyBalanceResponse;
        public static event Action<string> OnGetCurrencyBalanceResponseFailure;
        public static event Action<string, int> OnEarnedCurrency;
        public static event Action<string, int> OnSpendCurrencyResponse;
        public static event Action<string> OnSpendCurrencyResponseFailure;

        static void Connect()
        {
            IsConnected = true;
            Engine.Log("tapjoy connected");
            if (onConnectSuccess != null) onConnectSuccess();
        }

        /// <summary>A test's call: the player earned currency through an offer.</summary>
        public static void Earn(int amount)
        {
            balance += amount;
            if (OnEarnedCurrency != null) OnEarnedCurrency("points", amount);
        }

        /// <summary>A test's call: the connection drops and is back on the next frame.</summary>
        public static void DropConnection()
        {
            IsConnected = false;
            Engine.NextFrame(() => IsConnected = true);
        }

        /// <summary>A test's call: forget the connection, the balance and every listener.</summary>
        public static void ResetStandIn()
        {
            onConnectSuccess = null; OnConnectFailure = null; OnGetCurrencyBalanceResponse = null;
            OnGetCurrencyBalanceResponseFailure = null; OnEarnedCurrency = null;
            OnSpendCurrencyResponse = null; OnSpendCurrencyResponseFailure = null;
            IsConnected = false; balance = 0;
            TJPlacement.ResetStandIn();
        }

        public static void GetCurrencyBalance()
        {
            Engine.NextFrame(() => { if (OnGetCurrencyBalanceResponse != null) OnGetCurrencyBalanceResponse("points", balance); });
        }

        public static void SpendCurrency(int amount)
        {
            if (amount > balance)
            {
                if (OnSpendCurrencyResponseFailure != null) OnSpendCurrencyResponseFailure("balance too low");
                return;
            }
            balance -= amount;
            if (OnSpendCurrencyResponse != null) OnSpendCurrencyResponse("points", balance);
        }

        public static void TrackEvent(string category, string name, long value) { Engine.Log("tapjoy event " + category + "/" + name + " " + value); }
        public static void TrackEvent(string category, string name, string parameter1, string parameter2, long value) { Engine.Log("tapjoy event " + category + "/" + name + " " + parameter1 + " " + value); }
        public static void SetUserLevel(int level) { Engine.Log("tapjoy user level " + level); }
        public static void SetUserID(string userId) { Engine.Log("tapjoy user id " + userId); }
        public static void TrackPurchase(string productId, string currencyCode, double price, string campaignId) { Engine.Log("tapjoy purchase " + productId); }
    }

    public class TJPlacement
    {
        public static event Action<TJPlacement> OnRequestSuccess;
        public static event Action<TJPlacement, string> OnRequestFailure;
        public static event Action<TJPlacement> OnContentReady;
        public static event Action<TJPlacement> OnContentShow;
        public static event Action<TJPlacement> OnContentDismiss;

        /// <summary>A test's call: whether the offerwall has content to show.</summary>
        public static bool HasOffers = true;

        readonly string placementName;
        bool ready;

        TJPlacement(string name) { placementName = name; }

        internal static void ResetStandIn()
        {
            OnRequestSuccess = null; OnRequestFailure = null; OnContentReady = null; OnContentShow = null; OnContentDismiss = null;
            HasOffers = true;
        }

        public static TJPlacement CreatePlacement(string name) { return new TJPlacement(name); }
        public string GetName() { return placementName; }
        public bool IsContentReady() { return ready; }
        public bool IsContentAvailable() { return ready; }

        public void RequestContent()
        {
            ready = HasOffers;
            if (OnRequestSuccess != null) OnRequestSuccess(this);
            if (ready && OnContentReady != null) OnContentReady(this);
        }

        /// <summary>Shows the offerwall, which the player closes on the next frame.</summary>
        public void ShowContent()
        {
            ready = false;
            Engine.Log("tapjoy offerwall shown");
            if (OnContentShow != null) OnContentShow(this);
            Engine.NextFrame(() => { if (OnContentDismiss != null) OnContentDismiss(this); });
        }
    }
}
