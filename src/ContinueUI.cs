/*
 * Shows a ten-second countdown that offers to continue the game for points, costing iContinueCost
 * times the current Score. Update ticks curNumber down once per second and calls
 * resultDelegateClose after it passes zero. Continuing calls resultDelegateContinue only if
 * DataControl.Point covers the cost. StopCounting and StartCounting toggle isCount, which
 * UpdateInfo also checks before restarting the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

public class ContinueUI : MonoBehaviour {

    public delegate void ResultDelegate();
    public ResultDelegate resultDelegateClose;
    public ResultDelegate resultDelegateContinue;

    public Text continueCountShadowText;
    public Text continueCountText;
    public Text numberText;
    public Text pointText;
    public Image gauge;
    public Button continueButton;
    public GameObject moveShop;

    float playTime;
    int curNumber = 10;
    bool isCount = true;

    public void UpdateInfo() {
        int point = DataControl.Point;        
        // Example: cost 10 and score 30 need 300 points. Holding 150 fills the gauge to 0.5, locks
        // the continue button and shows the shop link.
        int needPoint = DataControl.iContinueCost * DataControl.Score;

        StringBuilder builder = new StringBuilder();
        if (isCount){
            playTime = 0.0f;
            curNumber = 10;
            numberText.text = curNumber.ToString();
            builder.AppendFormat("{0} / {1}", point, needPoint);
            pointText.text = builder.ToString();
            gauge.fillAmount = (float)point / needPoint;
            PlaySoundCounting();
        }
        
        // The builder is reused, so it is emptied first.
        builder.Remove(0, builder.Length);
        // Shows the upcoming continue number, e.g. ContinueCount 0 with max 3 prints "(1/3)".
        builder.AppendFormat("({0}/{1})", (DataControl.ContinueCount + 1), DataControl.MaxContinueCount);
        continueCountShadowText.text = builder.ToString();
        continueCountText.text = builder.ToString();        
        
        if (point < needPoint){
            moveShop.SetActive(true);
            continueButton.interactable = false;
            continueButton.GetComponent<Image>().sprite = Factory.CreateSprite("Game/bt_get_lock");
        }
        else{
            moveShop.SetActive(false);
            continueButton.interactable = true;
            continueButton.GetComponent<Image>().sprite = Factory.CreateSprite("Game/bt_continue");
        }
    }

    // Use this for initialization
    void Start () {
        UpdateInfo();
    }

    // Update is called once per frame
    void Update () {
        if (isCount){
            playTime += Time.deltaTime;
            // Starting at 10, values 10 down to 0 are displayed. Close fires on the tick after 0,
            // about eleven seconds in, and clearing isCount makes it fire once.
            if (playTime >= 1.0f){
                playTime = 0.0f;
                curNumber--;
                if (curNumber < 0){
                    isCount = false;
                    if (resultDelegateClose != null){
                        resultDelegateClose();
                    }
                }
                else{
                    PlaySoundCounting();
                    numberText.text = curNumber.ToString();
                }
            }
        }
    }
    
    void PlaySoundCounting(){
        SfxControl.Play("count");
    }

    public void OnClickClose(){
        if (resultDelegateClose != null){
            resultDelegateClose();
        }
    }

    public void OnClickContinue(){
        // The cost is checked again at click time, because points may have changed since
        // UpdateInfo.
        int needPoint = DataControl.iContinueCost * DataControl.Score;
        if (DataControl.Point >= needPoint){
            isCount = false;
            if (resultDelegateContinue != null){
                resultDelegateContinue();
            }
        }
    }
    
    public void StopCounting(){
        isCount = false;
    }
    
    public void StartCounting(){
        isCount = true;
    }
}
