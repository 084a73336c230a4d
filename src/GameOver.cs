/*
 * Drives the game-over screen. It lays out its panels for two ad modes, reveals the buttons after
 * a delay, and keeps the timed-event panel and the draw/Tapjoy slot current. Points are earned
 * through the timed event and Tapjoy offers. Each gain is reported to Game through
 * resultDelegateUpdatePointInfo so every open view refreshes. Game activates this screen and calls
 * UpdateData, and UpdateTimeEvent does nothing until ActiveButton sets isLoad.
 */
using LitJson;
using System;
using System.Text;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    public Game game;

    public GameObject title;
    public GameObject GetDogUI;
    public GameObject buttons;
    public GameObject timeEventInactive;
    public Text timeEventInactiveTimeText;
    public GameObject timeEventActive;
    public GameObject pickNewDog;
    public GameObject tapjoy;

    public GameObject shopButton;
    public GameObject timeEventActiveButton;
    public GameObject pickNewDogButton;
    public GameObject tapjoyButton;

    /// <summary>
    /// Game.Start sets this to Game.UpdateUIGameOver.
    /// </summary>
    public ResultDelegate resultDelegateUpdatePointInfo;

    private bool isLoad = false;
    /// <summary>
    /// Caches the last displayed event time. It starts at -1 so the first refresh redraws unless
    /// EventTime is also -1.
    /// </summary>
    private int eventTime = -1;
    private GameObject buyOverlay;
    private GameObject bubble;

    void Start()
    {
        CheckEventBubble();

        // In native-ad mode the title moves up and the panels and buttons shrink, leaving room for
        // the ad that MakeNativeAd places at y -60.
        if (AdControl.IsUseNativeByGameOver())
        {
            title.transform.localPosition = new Vector3(0.0f, 270.0f, 0.0f);
            title.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            timeEventInactive.transform.localPosition = new Vector3(-480.0f, 200.0f, 0.0f);
            timeEventInactive.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 60.0f);
            timeEventActive.transform.localPosition = new Vector3(-480.0f, 200.0f, 0.0f);
            timeEventActive.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 60.0f);
            pickNewDog.transform.localPosition = new Vector3(-480.0f, 138.0f, 0.0f);
            pickNewDog.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 60.0f);
            tapjoy.transform.localPosition = new Vector3(-480.0f, 138.0f, 0.0f);
            tapjoy.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 60.0f);

            timeEventActiveButton.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
            pickNewDogButton.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
            tapjoyButton.transform.localScale = new Vector3(0.6f, 0.6f, 1.0f);
        }
        else
        {
            title.transform.localPosition = new Vector3(0.0f, 220.0f, 0.0f);
            title.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            timeEventInactive.transform.localPosition = new Vector3(-480.0f, 60.0f, 0.0f);
            timeEventInactive.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 80.0f);
            timeEventActive.transform.localPosition = new Vector3(-480.0f, 60.0f, 0.0f);
            timeEventActive.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 80.0f);
            pickNewDog.transform.localPosition = new Vector3(-480.0f, -50.0f, 0.0f);
            pickNewDog.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 80.0f);
            tapjoy.transform.localPosition = new Vector3(-480.0f, -50.0f, 0.0f);
            tapjoy.GetComponent<RectTransform>().sizeDelta = new Vector2(480.0f, 80.0f);

            timeEventActiveButton.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            pickNewDogButton.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            tapjoyButton.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
        }
    }

    private void CheckEventBubble()
    {
        if (IsEvent())
        {
            MakeBubble();
        }
    }

    /// <summary>
    /// Adds up the GIFT_EVENT and SPECIAL_EVENT values, with a missing key counting as zero. Any
    /// positive total puts a bubble on the shop button.
    /// </summary>
    private bool IsEvent()
    {
        if (DataControl.EventData != null)
        {
            JsonData eventData = DataControl.EventData;

            if (eventData == null)
            {
                return false;
            }

            int eventCount = 0;

            if (eventData.Keys.Contains("GIFT_EVENT"))
            {
                eventCount += Convert.ToInt32(eventData["GIFT_EVENT"].ToString());
            }

            if (eventData.Keys.Contains("SPECIAL_EVENT"))
            {
                eventCount += Convert.ToInt32(eventData["SPECIAL_EVENT"].ToString());
            }

            return eventCount > 0;
        }

        return false;
    }

    private void MakeBubble()
    {
        if (bubble == null)
        {
            bubble = PrefabControl.MakeBubble(shopButton.transform);
        }
    }

    public void RemoveBubble()
    {
        if (bubble != null)
        {
            PrefabControl.RemoveObject(bubble);
            bubble = null;
        }
    }

    public void OnClickShop()
    {
        RemoveBubble();

        game.MakeBuyPoint();
    }

    void Update()
    {
        // Polled every frame, but it redraws only when DataControl.EventTime has changed.
        UpdateTimeEvent();
    }

    public void UpdateInfo()
    {
        UpdateTimeEvent();
        UpdatePickNewDog();
    }

    public void UpdateTimeEvent()
    {
        if (!isLoad)
        {
            return;
        }

        if (eventTime == DataControl.EventTime)
        {
            return;
        }

        eventTime = DataControl.EventTime;

        // Zero means the event can be claimed. Otherwise the remaining seconds are shown as
        // h:mm:ss, for example 3725 becomes 1:02:05.
        if (eventTime == 0)
        {
            timeEventInactive.SetActive(false);
            timeEventActive.SetActive(true);
        }
        else
        {
            timeEventInactive.SetActive(true);
            timeEventActive.SetActive(false);

            int nHour = eventTime / 3600;
            int nSecond = eventTime - (nHour * 3600);
            int nMinute = nSecond / 60;

            nSecond = eventTime % 60;

            StringBuilder builder = new StringBuilder();
            builder.AppendFormat("{0}:{1:D2}:{2:D2}", nHour, nMinute, nSecond);
            timeEventInactiveTimeText.text = builder.ToString();
        }
    }

    private void UpdatePickNewDog()
    {
        // The Tapjoy offer takes the slot when every character is unlocked or points are below the
        // draw cost. Otherwise the draw button shows.
        if (DataControl.IsMaxUsableChar())
        {
            pickNewDog.SetActive(false);
            tapjoy.SetActive(true);
        }
        else
        {
            pickNewDog.SetActive(true);

            if (DataControl.Point < DataControl.iGetPointCost)
            {
                pickNewDog.SetActive(false);
                tapjoy.SetActive(true);
            }
            else
            {
                pickNewDog.SetActive(true);
                tapjoy.SetActive(false);
            }
        }
    }

    public void OnClickRetry()
    {
        Tapjoy.TrackEvent("Game", "GameRetry", 1);

        AdControl.CloseNativeByGameOver();
        AdControl.ResetInterstitial();

        SceneControl.MoveGameScene(transform.parent);
    }

    public void OnClickMain()
    {
        AdControl.CloseNativeByGameOver();
        AdControl.ResetInterstitial();

        SceneControl.MoveMainScene(transform.parent);
    }

    public void UpdateData()
    {
        StartCoroutine(ActiveButton());
    }

    /// <summary>
    /// The buttons appear 1 s after UpdateData and the draw/Tapjoy slot 0.2 s later, followed by
    /// the native ad when that mode is on.
    /// </summary>
    System.Collections.IEnumerator ActiveButton()
    {
        yield return new WaitForSeconds(1.0f);

        isLoad = true;

        buttons.SetActive(true);
        UpdateTimeEvent();

        yield return new WaitForSeconds(0.2f);

        UpdatePickNewDog();

        if (AdControl.IsUseNativeByGameOver())
        {
            MakeNativeAd();
        }
    }

    private void MakeNativeAd()
    {
        AdControl.ShowNativeByGameOver(transform, new Vector3(0.0f, -60.0f, 0.0f));
    }

    private void MakeNoticePoint(int point)
    {
        GameObject noticePointObject = PrefabControl.MakeNoticePoint(transform.parent);
        noticePointObject.GetComponentInChildren<Text>().text = "+ " + point.ToString();
    }

    /// <summary>
    /// Can be claimed only when the timer is at zero and the user has a server UID. The overlay
    /// stays until either callback runs.
    /// </summary>
    public void OnClickTime()
    {
        if (DataControl.EventTime > 0)
        {
            return;
        }

        if (DataControl.GetUID() == 0)
        {
            return;
        }

        MakeBuyOverlay();
        NetworkControl.Send_Set_TimeEvent(DataControl.GetUID().ToString(), CallbackSetTimeEvent, CallbackSetTimeEventError);
    }

    /// <summary>
    /// The reply may carry points and the next wait in seconds, and either key may be absent.
    /// </summary>
    private void CallbackSetTimeEvent(JsonData item)
    {
        RemoveBuyOverlay();

        if (item.Keys.Contains("EVENT_POINT"))
        {
            AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
        }

        if (item.Keys.Contains("EVENT_SECOND"))
        {
            DataControl.EventTime = Convert.ToInt32(item["EVENT_SECOND"].ToString());
        }
    }

    private void CallbackSetTimeEventError()
    {
        RemoveBuyOverlay();
    }

    /// <summary>
    /// Amounts of zero or less are ignored. Otherwise points are added, a "+ n" notice is shown and
    /// Game refreshes its views.
    /// </summary>
    private void AddPoint(int addPoint)
    {
        if (addPoint > 0)
        {
            DataControl.Point += addPoint;

            MakeNoticePoint(addPoint);
            UpdatePointInfo();
        }
    }

    private void MakeBuyOverlay()
    {
        if (buyOverlay == null)
        {
            buyOverlay = PrefabControl.MakeOverlay(transform.parent);
        }
    }

    private void RemoveBuyOverlay()
    {
        if (buyOverlay != null)
        {
            PrefabControl.RemoveObject(buyOverlay);
            buyOverlay = null;
        }
    }

    /// <summary>
    /// The chain is: show the offers, query the points earned in CallbackTapjoy, then credit them
    /// and report to the server. The overlay stays until the point query returns.
    /// </summary>
    public void OnClickTapjoy()
    {
        if (DataControl.GetUID() == 0)
        {
            return;
        }

        MakeBuyOverlay();
        TapjoyControl.Show(CallbackTapjoy);
    }

    private void CallbackTapjoy()
    {
        Debug.Log("CallbackTapjoy");
        TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
    }

    private void CallbackTapjoyGetPoint(int point)
    {
        Debug.Log("CallbackTapjoyGetPoint");
        RemoveBuyOverlay();

        if (point > 0)
        {
            AddPoint(point);
            // The report passes no callbacks, and the local credit stands whatever the server
            // answers.
            NetworkControl.Send_Set_Tapjoy(DataControl.GetUID().ToString(), point, null, null);
        }
    }

    private void UpdatePointInfo()
    {
        if (resultDelegateUpdatePointInfo != null)
        {
            resultDelegateUpdatePointInfo();
        }
    }

    public delegate void ResultDelegate();
}
