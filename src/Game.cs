/*
 * Runs one play session of the game scene: it loads the backgrounds, restores saved progress when
 * continuing, counts score and points as obstacles are passed, and on a hit chooses between a paid
 * continue popup and the game-over screen. Score, points, best score, unlocked characters and
 * continue state all live in the static DataControl. A continue therefore works by saving state
 * there and reloading the scene, and GameStart then reads that state back. The remaining methods
 * unlock and select characters through Facebook login, store purchase, purchase restore, point
 * buying and a random draw. An overlay blocks input while their asynchronous callbacks are
 * pending.
 */
using Facebook.Unity;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TapjoyUnity;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public GameObject ui;
    /// <summary>
    /// Cached in Awake so Start, overlays and prefab popups can be parented under the UI without
    /// looking it up again.
    /// </summary>
    private Transform uiTr;

    public bool bTest;

    public float fspawnmeter;

    public Text scoreText;
    public Text bestScoreText;
    public Image pointBgImage;
    public Text pointText;
    public SpawnScript p_SpawnScript;
    public GameObject SpawnObstacle;
    public GameObject ContinueUIObj;

    public GameObject GameOverUI;
    public GameObject SelectDogUI;
    public GameObject BestScoreUI;
    public SelectDogScript m_pSelectDogScript;
    public GameObject GetDogUI;

    public int ilevel = 0;
    /// <summary>
    /// Spawns per difficulty level. Because ispawncount starts at 3, the first level lasts 7 spawns
    /// and each later level lasts 10.
    /// </summary>
    public int ibalancecount=10;
    public bool bGameOver = false;

    /// <summary>
    /// Counts spawns within the current level. On a continue it is overwritten from
    /// DataControl.SpawnCount, so difficulty resumes where it stopped.
    /// </summary>
    private int ispawncount=3;
    public float continueRate = 0.8f;

    public string androidRecommend;
    public string iosRecommend;

    public GameObject ServiceUI;

    public SpriteRenderer Bg1_layer1;
    public SpriteRenderer Bg1_layer2;
    public SpriteRenderer Bg2_layer1;
    public SpriteRenderer Bg2_layer2;

    public GameObject startLine;

    private GameObject Overlay;
    /// <summary>
    /// Counts restore requests still waiting for a server reply. It is raised per restored purchase
    /// and lowered by the success or error callback.
    /// </summary>
    private int restoreSendCount;
    /// <summary>
    /// Set when the store reports the end of restoring. The overlay is removed only when this is
    /// set and restoreSendCount is zero.
    /// </summary>
    private bool isEndRestore;

    private bool isBestScore;
    /// <summary>
    /// Holds a best-score reply that arrived before the game-over screen opened, so that GameOver
    /// can show it afterwards.
    /// </summary>
    private JsonData bestScoreData;

    /// <summary>
    /// Non-null while a point-purchase popup exists. Escape closes it before anything else.
    /// </summary>
    private BuyPoint buyPoint;

    private void Awake()
    {
        uiTr = ui.transform;
    }

    void Start()
    {
        DataControl.Score = 0;

        // The popup delegates are assigned before GameStart, so the popups can call back into this
        // object as soon as they are shown.
        ContinueUI continueUI = ContinueUIObj.GetComponent<ContinueUI>();
        continueUI.resultDelegateClose = OnClickContinueClose;
        continueUI.resultDelegateContinue = OnClickContinue;

        GameOver gameOver = GameOverUI.GetComponent<GameOver>();
        gameOver.resultDelegateUpdatePointInfo = UpdateUIGameOver;

        SceneControl.EnterScene(gameObject, uiTr);

        Tapjoy.TrackEvent("Game", "GameStart", 1);

        GameStart();
    }

    private void GameStart()
    {
        //Start Map1
        int iMapRandom = UnityEngine.Random.Range(1, 5);
        Bg1_layer1.sprite = Resources.Load("Image/Game/map_01_" + iMapRandom, typeof(Sprite)) as Sprite;
        Bg2_layer1.sprite = Resources.Load("Image/Game/map_01_" + iMapRandom, typeof(Sprite)) as Sprite;

        // Layer 2 art is only picked from 1 to 3: map 4 pairs with layer-2 variant 1.
        if (iMapRandom == 4)
            iMapRandom = 1;
        Bg1_layer2.sprite = Resources.Load("Image/Game/map_02_" + iMapRandom, typeof(Sprite)) as Sprite;
        Bg2_layer2.sprite = Resources.Load("Image/Game/map_02_" + iMapRandom, typeof(Sprite)) as Sprite;

        // bTest skips spawner initialization.
        if (!bTest)
            p_SpawnScript.InitializeSpawn();

        // A continued run restores the score, level and spawn counter that SetContinue saved
        // before the scene reload.
        if (DataControl.IsContinue)
        {
            int iContinueScore = DataControl.ContinueScore;

            // The start line is hidden only when resuming with a nonzero score.
            if (iContinueScore != 0)
            {
                startLine.SetActive(false);
            }

            DataControl.Score = iContinueScore;
            ilevel = DataControl.ContinueLevel;
            ispawncount = DataControl.SpawnCount;
        }

        SetScoreText();
        SetBestScoreText();
        SetPointText();

        BgmControl.Play("bgm_game");
    }

    /// <summary>
    /// Each call adds one to both the score and the spendable points, then requests the next
    /// obstacle.
    /// </summary>
    public void AddScore()
    {
        DataControl.Score++;
        DataControl.Point++;
        SetScoreText();
        SetPointText();
        Spawn();
    }
    private void SetBestScoreText()
    {
        bestScoreText.text = DataControl.Best_Score.ToString("0");
    }
    private void SetScoreText()
    {
        scoreText.text = DataControl.Score.ToString("0");
    }
    private void SetPointText()
    {
        string szPoint = DataControl.Point.ToString("0");
        pointText.text = szPoint;
        // Shifts the point background left as the number grows, using integer math. With fontSize
        // 40 and "123": 40/2 + 30*2 = 80, so x = 174 - 80 = 94.
        pointBgImage.transform.localPosition = new Vector3(174.0f - (pointText.fontSize / 2 + (pointText.fontSize * 3 / 4) * (szPoint.Length - 1)), pointBgImage.transform.localPosition.y, pointBgImage.transform.localPosition.z);
    }

    public void Spawn()
    {
        // The level rises before spawning, so the obstacle that triggers the change already uses
        // the new level. For example, with the counter at 10: level+1, counter 0, spawn, counter
        // 1.
        if (ispawncount == ibalancecount)
        {
            ilevel++;
            ispawncount = 0;
        }

        p_SpawnScript.Spawn(ilevel);

        ispawncount++;
    }

    public void Hit()
    {
        // Guard so that collisions after the first one in a run have no effect.
        if (bGameOver == false)
        {
            bGameOver = true;

            BgmControl.Stop();
            SfxControl.Play("damage");

            // Disables every iTween on the spawned obstacles so the field stops moving.
            iTween[] _IT = SpawnObstacle.gameObject.GetComponentsInChildren<iTween>();
            foreach (iTween _it in _IT)
            {
                _it.enabled = false;
            }

            int nScore = DataControl.Score;

            // Strict comparison, so tying the best score does not count as a new record.
            if (DataControl.Best_Score < nScore)
            {
                isBestScore = true;

                DataControl.Best_Score = nScore;
                DataControl.FriendData_MyData_Update();

                Tapjoy.SetUserLevel(nScore);
            }

            DataControl.PlayCount++;

            // The reply is handled in Recv_Score, which may run before or after the game-over
            // screen opens.
            NetworkControl.Send_Score(isBestScore, p_SpawnScript.GetLevelInfo(), Recv_Score);

            Tapjoy.TrackEvent("Game", "GameOverScore", DataControl.Score.ToString(), (string)null, 1);

            // A continue is offered only while the continue count is under the limit and the score
            // is above zero. Otherwise the game-over screen opens after the same 1 second delay.
            if (DataControl.ContinueCount < DataControl.MaxContinueCount)
            {
                if (nScore > 0)
                {
                    StartCoroutine("Continue_Popup");
                }
                else
                {
                    StartCoroutine("GameOver_Popup");
                }
            }
            else
            {
                StartCoroutine("GameOver_Popup");
            }
        }
    }

    /// <summary>
    /// Refreshes whichever popups are active, plus the point label. It is passed as a delegate to
    /// GameOver and BuyPoint so that point changes made there reach every visible view.
    /// </summary>
    public void UpdateUIGameOver()
    {
        if (ContinueUIObj.activeSelf)
        {
            ContinueUIObj.GetComponent<ContinueUI>().UpdateInfo();
        }
        
        if (GameOverUI.activeSelf)
        {
            GameOverUI.GetComponent<GameOver>().UpdateInfo();
        }

        if (SelectDogUI.activeSelf)
        {
            m_pSelectDogScript.Update_Select_Dog(false);
        }

        SetPointText();
    }

    IEnumerator Continue_Popup()
    {
        yield return new WaitForSeconds(1.0f);

        ContinueUIObj.SetActive(true);
    }
    /// <summary>
    /// Saves the run into DataControl so GameStart on the reloaded scene can resume it. This must
    /// run before MoveGameScene.
    /// </summary>
    private void SetContinue()
    {
        DataControl.IsContinue = true;
        DataControl.ContinueScore = DataControl.Score;
        DataControl.ContinueLevel = ilevel;
        DataControl.SpawnCount = ispawncount;
        p_SpawnScript.SaveSpawnQueue();
    }

    IEnumerator GameOver_Popup()
    {
        yield return new WaitForSeconds(1.0f);

        GameOver();
    }
    public void GameOver()
    {
        // Clears the continue state so the next scene load starts a fresh run with zero continues
        // used.
        DataControl.IsContinue = false;
        DataControl.ContinueCount = 0;
        
        GameOverUI.SetActive(true);
        GameOver gameOver = GameOverUI.GetComponent<GameOver>();
        gameOver.UpdateData();
        SfxControl.Play("gameover_" + UnityEngine.Random.Range(1, 5));
        
        // Shows a best-score reply that came in before this screen was active. If the reply has
        // not arrived yet, Recv_Score shows it later.
        if (isBestScore && bestScoreData != null)
        {
            SetBestScore(bestScoreData);
        }

        // The interstitial is shown only when no new record was set.
        if (!isBestScore)
        {
            AdControl.ShowInterstitial(DataControl.Score);
        }
    }

    void Recv_Score(JsonData item)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null. A reply that
        // arrives after the scene was left is therefore dropped.
        if (this == null)
        {
            return;
        }

        if (!(bool)item["BEST"])
        {
            return;
        }

        // If the game-over screen is not open yet, the reply is stored for GameOver to show.
        if (GameOverUI.activeSelf)
        {
            SetBestScore(item);
        }
        else
        {
            bestScoreData = item;
        }
    }

    void SetBestScore(JsonData item)
    {
        BestScoreUI.SetActive(true);
        SfxControl.Play("newrecord");
        BestScore bestScore = BestScoreUI.GetComponent<BestScore>();
        bestScore.SettingBestInfo(item);
    }

    public void Show_Select_Dog_UI()
    {
        SelectDogUI.SetActive(true);
        m_pSelectDogScript.Update_Select_Dog(true);
    }
    public void Hide_Select_Dog_UI()
    {
        SelectDogUI.SetActive(false);
    }
    /// <summary>
    /// Only an unlocked character can be chosen. The choice is saved and the game scene is reloaded
    /// with it.
    /// </summary>
    public void Ok_Select_Dog_UI()
    {
        if (DataControl.GetUsableChar(m_pSelectDogScript.m_iSelectIndexUI) == false)
            return;

        DataControl.SelectChar = m_pSelectDogScript.m_iSelectIndexUI;

        SceneControl.MoveGameScene(GameOverUI.transform.parent);
    }
    /// <summary>
    /// The overlay blocks input until ResultFacebookLogin removes it, on either outcome.
    /// </summary>
    public void Ok_FbLogin_Dog_UI()
    {
        MakeOverlay();
        FacebookControl.Login(CallbackFacebookLogin);
    }
    void CallbackFacebookLogin(bool result)
    {
        if (result)
        {
            FacebookControl.LoadUserInfo(CallbackLoadUserInfo);
        }
        else
        {
            ResultFacebookLogin(false);
        }
    }
    void CallbackLoadUserInfo(bool result)
    {
        // The server link runs in the background. The unlock in ResultFacebookLogin does not wait
        // for Recv_Facebook_ID.
        if (result)
        {
            NetworkControl.Send_Facebook(Recv_Facebook_ID);
        }

        ResultFacebookLogin(result);
    }
    void ResultFacebookLogin(bool result)
    {
        if (result)
        {
            DataControl.SetUsableChar((int)CharacterKind.Tongsuri, true);
            m_pSelectDogScript.Update_Select_Dog(false);
        }

        RemoveOverlay();
    }
    void Recv_Facebook_ID(JsonData item)
    {
        DataControl.SetMyFacebookID(item["FB_ID"].ToString());

        DataControl.CheckFriendData();
    }
    /// <summary>
    /// Opens the store page and unlocks character 3 right away, regardless of what the user does on
    /// that page.
    /// </summary>
    public void Ok_AppRate_Dog_UI()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendFormat("market://details?id={0}", DataControl.AndroidRecommend);
        Application.OpenURL(builder.ToString());

        DataControl.SetUsableChar(3, true);
        m_pSelectDogScript.Update_Select_Dog(false);
    }
    /// <summary>
    /// Unlocks character 4 immediately after opening the page.
    /// </summary>
    public void Ok_FbLike_Dog_UI()
    {
        Application.OpenURL("https://www.facebook.com/profile.php?id=000000000000000");
        DataControl.SetUsableChar(4, true);
        m_pSelectDogScript.Update_Select_Dog(false);
    }

    public void OnClickServiceUI()
    {
        ServiceUI.SetActive(true);
    }

    public void OnCloseServiceUI()
    {
        ServiceUI.SetActive(false);
    }

    public void OnClickRestore()
    {
        // A UID of 0 means there is no server account, so restoring does nothing.
        if (DataControl.GetUID() == 0)
        {
            return;
        }

        MakeOverlay();
        IapControl.RestoreDog(CallbackIapRestoreDog, CallbackIapRestoreDogEnd);
    }

    /// <summary>
    /// Runs once per restored purchase. The Store and Payload fields of the receipt JSON are
    /// forwarded to the server.
    /// </summary>
    void CallbackIapRestoreDog(bool result, PurchaseEventArgs args)
    {
        Debug.Log("CallbackIapRestoreDog");
        restoreSendCount++;

        JsonData valuePurchasedProductItem = JsonMapper.ToObject(args.purchasedProduct.receipt);

        NetworkControl.Send_Restore_Dog_Ios(valuePurchasedProductItem["Store"].ToString(), valuePurchasedProductItem["Payload"].ToString(),
            CallbackRestoreDog, CallbackRestoreDogError);
    }

    /// <summary>
    /// The store has finished reporting purchases, but the overlay stays until every pending server
    /// request has answered.
    /// </summary>
    void CallbackIapRestoreDogEnd()
    {
        Debug.Log("CallbackIapRestoreDogEnd");
        isEndRestore = true;
        CheckEndRestore();
    }
    void CallbackRestoreDog(JsonData item)
    {
        Debug.Log("CallbackRestoreDog");
        // DATA lists character identifiers. Unknown ones (index < 0) are skipped and already
        // unlocked ones are left as they are.
        JsonData list_data = item["DATA"];
        for (int i = 0; i < list_data.Count; i++)
        {
            int iIndex = DataControl.GetCharacterIndex(list_data[i].ToString());

            if (iIndex < 0)
                continue;

            if (!DataControl.GetUsableChar(iIndex))
                DataControl.SetUsableChar(iIndex, true);
        }

        m_pSelectDogScript.Update_Select_Dog(false);

        restoreSendCount--;
        CheckEndRestore();
    }
    void CallbackRestoreDogError()
    {
        Debug.Log("CallbackRestoreDogError");
        restoreSendCount--;
        CheckEndRestore();
    }

    /// <summary>
    /// For example, with two purchases restored and the end reported after one reply, the count is
    /// 1 and the overlay stays. The second reply brings the count to 0 and removes the overlay.
    /// </summary>
    void CheckEndRestore()
    {
        if (isEndRestore && restoreSendCount == 0)
        {
            isEndRestore = false;
            RemoveOverlay();
        }
    }

    public void OnClickBuyButton()
    {
        // An already owned character cannot be bought again.
        if (DataControl.GetUsableChar(m_pSelectDogScript.m_iSelectIndexUI) == true)
        {
            return;
        }

        MakeOverlay();
        IapControl.BuyDog(m_pSelectDogScript.m_iSelectIndexUI, CallbackBuyDog);
    }

    /// <summary>
    /// On store success, the receipt's Payload is itself a JSON string holding json and signature.
    /// These are sent with the store name, product id and transaction id for a server check. On
    /// failure, only the overlay is removed.
    /// </summary>
    public void CallbackBuyDog(bool result, PurchaseEventArgs args)
    {
        if (result)
        {
            JsonData valuePurchasedProductItem = JsonMapper.ToObject(args.purchasedProduct.receipt);
            JsonData valuePurchasedProductItemPayload = JsonMapper.ToObject(valuePurchasedProductItem["Payload"].ToString());

            NetworkControl.Send_Buy_Dog(valuePurchasedProductItem["Store"].ToString(),
                args.purchasedProduct.definition.id, args.purchasedProduct.transactionID,
                valuePurchasedProductItemPayload["json"].ToString(), valuePurchasedProductItemPayload["signature"].ToString(),
                CallbackBuydog, CallbackBuydogError);
        }
        else
        {
            RemoveOverlay();
        }
    }

    /// <summary>
    /// Unlocks whichever character is selected when the reply arrives, read from m_iSelectIndexUI
    /// at that moment.
    /// </summary>
    public void CallbackBuydog(JsonData item)
    {
        RemoveOverlay();

        DataControl.SetUsableChar(m_pSelectDogScript.m_iSelectIndexUI, true);

        UpdateUIGameOver();

        IapControl.SendTapjoyPurchaseResult();
        PluginsControl.SendAdwordsPurchase();
    }
    public void CallbackBuydogError()
    {
        RemoveOverlay();
    }

    /// <summary>
    /// At most one overlay exists. Repeated calls reuse it, so a single RemoveOverlay clears it.
    /// </summary>
    private void MakeOverlay()
    {
        if (Overlay == null)
        {
            Overlay = PrefabControl.MakeOverlay(uiTr);
        }
    }

    private void RemoveOverlay()
    {
        if (Overlay != null)
        {
            PrefabControl.RemoveObject(Overlay);
            Overlay = null;
        }
    }

    void Update()
    {
        // Escape is handled only after game over, in this order: ignored during Tapjoy point fetch
        // or display, closes the point purchase, is ignored while the draw result shows, hides
        // character selection, and otherwise goes to the main scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (bGameOver)
            {
                if (TapjoyControl.IsGetPoint())
                {
                    return;
                }

                if (TapjoyControl.IsShow())
                {
                    return;
                }
                
                if (buyPoint != null)
                {
                    buyPoint.OnClickClose();
                    return;
                }

                if (GameOverUI.activeSelf)
                {
                    if (GameOverUI.GetComponent<GameOver>().GetDogUI.activeSelf)
                    {
                        return;
                    }

                    if (SelectDogUI.activeSelf)
                    {
                        Hide_Select_Dog_UI();
                    }
                    else
                    {
                        SceneControl.MoveMainScene(GameOverUI.transform.parent);
                    }
                }
            }
        }
    }

    public void OnClickContinueClose()
    {
        ContinueUIObj.SetActive(false);

        GameOver();
    }

    public void OnClickContinue()
    {
        // The cost scales with score: iContinueCost 2 and score 15 cost 30 points. With too few
        // points nothing happens and the popup stays open.
        int point = DataControl.iContinueCost * DataControl.Score;

        if (DataControl.Point >= point)
        {
            DataControl.Point -= point;
            DataControl.ContinueCount++;
            SetContinue();

            SceneControl.MoveGameScene(uiTr);
        }
    }

    public void MakeBuyPoint()
    {
        if (buyPoint == null)
        {
            // Pauses the continue countdown while the point shop is open. CallbackBuyPoint starts
            // it again.
            if (ContinueUIObj.activeSelf)
            {
                ContinueUIObj.GetComponent<ContinueUI>().StopCounting();
            }

            GameObject buyPointObject = PrefabControl.MakeBuyPoint(uiTr);
            buyPoint = buyPointObject.GetComponent<BuyPoint>();
            buyPoint.resultDelegate = CallbackBuyPoint;
            buyPoint.resultDelegateUpdatePointInfo = UpdateUIGameOver;
        }
    }

    private void CallbackBuyPoint()
    {
        RemoveBuyPoint();

        if (ContinueUIObj.activeSelf)
        {
            ContinueUIObj.GetComponent<ContinueUI>().StartCounting();
        }

        UpdateUIGameOver();
    }

    private void RemoveBuyPoint()
    {
        if (buyPoint != null)
        {
            PrefabControl.RemoveObject(buyPoint.gameObject);
            buyPoint = null;
        }
    }

    public void GetDog()
    {
        int point = DataControl.Point;

        if (point < DataControl.iGetPointCost)
        {
            return;
        }

        int iSelectIndex = 0;

        // Rerolls until the index is not 0, 2, 3 or 4, so those characters are never drawn.
        while (true)
        {
            iSelectIndex = UnityEngine.Random.Range(0, DataControl.iCharCount);

            switch (iSelectIndex)
            {
                case 0:
                case 2:
                case 3:
                case 4:
                    
                    continue;
            }

            break;
        }

        // Points are spent even when the drawn character is already owned. bNew shows the "new"
        // mark only on a first unlock.
        point -= DataControl.iGetPointCost;
        DataControl.Point = point;

        bool bNew = !DataControl.GetUsableChar(iSelectIndex);

        DataControl.SetUsableChar(iSelectIndex, true);

        GetDog getDog = GetDogUI.GetComponent<GetDog>();
        getDog.UpdateData(iSelectIndex, bNew);

        GetDogUI.SetActive(true);

        DataControl.GachaCount++;

        UpdateUIGameOver();
    }
}
