/*
 * Drives a point-purchase panel. On start it collects pending Tapjoy points and lays out the panel
 * from the event data held in DataControl. Store purchases, Tapjoy offers and the gift, special
 * and timed bonus buttons each raise a blocking overlay, call an outside service and clear the
 * overlay in their callback. Granted points are added to DataControl.Point, shown as a "+N" notice
 * and announced through resultDelegateUpdatePointInfo so the owner can refresh its display. After
 * every bonus claim SetSlot rebuilds the layout, using zero, one or two event slots depending on
 * which bonus values are above zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using System;
using LitJson;
using UnityEngine.Purchasing;

public class BuyPoint : MonoBehaviour{

	/// <summary>
	/// Used for both the close callback and the point-refresh callback, which the owner assigns.
	/// </summary>
	public delegate void ResultDelegate();
	
	[HideInInspector]
	public GameObject overlay;
	public ResultDelegate resultDelegate;
	public ResultDelegate resultDelegateUpdatePointInfo;
	public RectTransform bgRtr;
	public Transform giftEventSlot;
	public Transform specialEventSlot;
	public Transform fixSlotsTr;
	public Transform titleTr;
	public Text giftEventText;
	public Text specialEventText;
	public Image timeEventButtonImage;
	public Text timeEventText;
	public Text[] buyButtonText;
	/// <summary>
	/// Parallel by index with buyButtonText and buyPoints: button i buys product buySlotIds[i] and
	/// grants buyPoints[i].
	/// </summary>
	public string[] buySlotIds;
	public int[] buyPoints;
	
	/// <summary>
	/// MakeBuyOverlay reuses this, so only one blocking overlay exists at a time.
	/// </summary>
	GameObject buyOverlay;
	int giftEventPoint;
	int specialEventPoint;
	/// <summary>
	/// Captured when a purchase starts, because the purchase callbacks carry no slot index.
	/// </summary>
	int addBuyPoint;
	/// <summary>
	/// Last second value drawn. Starting at 9999 makes the first Update redraw, and comparing it
	/// with 0 detects when the timer crosses zero, which swaps the sprite.
	/// </summary>
	int printTime = 9999;
	
	void Start(){
		TapjoyGetPoint();
		SetSlot();
	}
	
	void Update(){
		// Polled every frame, but the text is rebuilt only when the second value changes.
		int sec = DataControl.EventTime;
		if (printTime != sec){
			UpdateTimeEventText();
		}
	}
	
	// TapjoyPoint 획득
	void TapjoyGetPoint(){
		MakeBuyOverlay();	// 획득 중 작업
		TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
	}
	
	void CallbackTapjoyGetPoint(int point){
		RemoveBuyOverlay();
		// Zero or negative reports are ignored. Positive ones are added locally, then reported to
		// the server with the user id.
		if (point > 0){
			AddPoint(point);
			NetworkControl.Send_Set_Tapjoy(DataControl.GetUID().ToString(), point, null, null);
		}
	}
	
	void SetSlot(){
		if (DataControl.EventData == null){
			SetNullEventDataSlot();
		}
		else{
			JsonData eventJson = DataControl.EventData;
			if (eventJson.Keys.Contains("GIFT_EVENT")){
				// Event values are converted through their string form, so numeric and string JSON
				// values both parse. A missing key leaves the field at its previous value.
				giftEventPoint = Convert.ToInt32(eventJson["GIFT_EVENT"].ToString());
				giftEventText.text = giftEventPoint.ToString();
			}
			if (eventJson.Keys.Contains("SPECIAL_EVENT")){
				specialEventPoint = Convert.ToInt32(eventJson["SPECIAL_EVENT"].ToString());
				specialEventText.text = specialEventPoint.ToString();
			}
			UpdateTimeEventText();
			// Example: gift 50 and special 0 selects SetGiftEventSlot. Both at 0 hides both event
			// slots.
			if (specialEventPoint > 0 && giftEventPoint > 0){
				SetEventSlotTwo();
			}
			else if (specialEventPoint > 0 && giftEventPoint == 0){
				SetSpecialEventSlot();
			}
			else if (specialEventPoint == 0 && giftEventPoint > 0){
				SetGiftEventSlot();
			}
			else{
				SetEventSlotNone();
			}
		}
		
		// 버튼 텍스트
		for (int i = 0 ; i < buyButtonText.Length ; i++){
			string localPrice = IapControl.GetLocalizePrice(buySlotIds[i]);
			// Fixed fallback prices are used when the store has no localized price. Buttons past
			// index 3 keep their text.
			if (localPrice == null){
				switch (i){
				case 0:
					buyButtonText[i].text = "$1.99";
					break;
				case 1:
					buyButtonText[i].text = "$4.99";
					break;
				case 2:
					buyButtonText[i].text = "$9.99";
					break;
				case 3:
					buyButtonText[i].text = "$29.99";
					break;
				default:
					break;
				}
			}
			else{
				buyButtonText[i].text = localPrice;
			}
		}
	}
	
	void SetNullEventDataSlot(){
		timeEventButtonImage.sprite = Factory.CreateSprite("Game/buypoint_bonus_lock");
		timeEventText.text = string.Empty;
		SetEventSlotNone();
	}
	
	// 이벤트 이미지 없을때
	void SetEventSlotNone(){
		// The layouts grow the background and shift it down as event slots are added: 430 high at
		// y 85 with none, 500 at y 50 with one, 560 at y 20 with two. The fixed slots move down 62
		// per event slot: 124, 62, 0.
		bgRtr.sizeDelta = new Vector2(480.0f, 430.0f);
		bgRtr.localPosition = new Vector3(0, 85.0f, 0);
		specialEventSlot.gameObject.SetActive(false);
		giftEventSlot.gameObject.SetActive(false);
		fixSlotsTr.localPosition = new Vector3(0, 124.0f, 0);
		titleTr.localPosition = new Vector3(0, 300.0f, 0);
	}
	
	// special 이벤트만 있을때
	void SetSpecialEventSlot(){
		specialEventSlot.gameObject.SetActive(true);
		giftEventSlot.gameObject.SetActive(false);
		SetEventSlotOne(specialEventSlot);
	}
	
	// gift 이벤트만 있을때
	void SetGiftEventSlot(){
		specialEventSlot.gameObject.SetActive(false);
		giftEventSlot.gameObject.SetActive(true);
		SetEventSlotOne(giftEventSlot);
	}
	
	// 이벤트 슬롯이 하나일때
	void SetEventSlotOne(Transform slotTr){
		bgRtr.sizeDelta = new Vector2(480.0f, 500.0f);
		bgRtr.localPosition = new Vector3(0, 50.0f, 0);
		slotTr.localPosition = new Vector3(0, 220.0f, 0);
		
		// 고정 구매 슬롯
		fixSlotsTr.localPosition = new Vector3(0, 62.0f, 0);
		titleTr.localPosition = new Vector3(0, 300.0f, 0);
	}
	
	// 이벤트 슬롯이 2개
	void SetEventSlotTwo(){
		giftEventSlot.gameObject.SetActive(true);
		specialEventSlot.gameObject.SetActive(true);
		bgRtr.sizeDelta = new Vector2(480.0f, 560.0f);
		bgRtr.localPosition = new Vector3(0, 20.0f, 0);
		giftEventSlot.localPosition = new Vector3(0, 220.0f, 0);
		specialEventSlot.localPosition = new Vector3(0, 158.0f, 0);
		
		// 고정 구매 슬롯
		fixSlotsTr.localPosition = new Vector3(0, 0.0f, 0);
		titleTr.localPosition = new Vector3(0, 300.0f, 0);
	}
	
	// 잔여시간 갱신
	void UpdateTimeEventText(){
		if (DataControl.EventData == null){
			return;
		}
		int sec = DataControl.EventTime;
		// Zero means the timed bonus can be claimed, since OnClickTime only proceeds when
		// EventTime is not positive.
		if (sec == 0){
			if (printTime != 0){
				timeEventButtonImage.sprite = Factory.CreateSprite("Game/bt_buypoint_0");
				timeEventText.text = string.Empty;
			}
		}
		else{
			if (printTime == 0){
				timeEventButtonImage.sprite = Factory.CreateSprite("Game/bt_buypoint_1");
			}
			// Example: 3725 seconds gives hour 1, min (3725-3600)/60 = 2, seconds 5, printed as
			// "1:02:05".
			int hour = sec / 3600;
			int min = (sec - (hour * 3600)) / 60;
			int seconds = sec % 60;
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("{0}:{1:D2}:{2:D2}", hour, min, seconds);
			timeEventText.text = builder.ToString();
		}
		printTime = sec;
	}
	
	public void OnClickTapjoy(){
		MakeBuyOverlay();
		TapjoyControl.Show(CallbackTapjoy);
	}
	
	/// <summary>
	/// Once the Tapjoy offer view closes, points are queried again so that any earned during it are
	/// granted.
	/// </summary>
	void CallbackTapjoy(){
		RemoveBuyOverlay();
		TapjoyControl.GetPoint(CallbackTapjoyGetPoint);
	}
	
	public void OnClickBuySlot1(){
		MakeBuyOverlay();
		IapBuyPoint(0);
	}
	
	public void OnClickBuySlot2(){
		MakeBuyOverlay();
		IapBuyPoint(1);
	}
	
	public void OnClickBuySlot3(){
		MakeBuyOverlay();
		IapBuyPoint(2);
	}
	
	public void OnClickBuySlot4(){
		MakeBuyOverlay();
		IapBuyPoint(3);
	}
	
	void IapBuyPoint(int index){
		addBuyPoint = buyPoints[index];
		IapControl.BuyPoint(buySlotIds[index], CallbackBuyPoint);
	}
	
	public void CallbackBuyPoint(bool result, PurchaseEventArgs args){
		if (result){
			// The receipt is parsed as JSON holding Store and Payload. Payload is itself a JSON
			// string with json and signature fields. These are sent to the server, and points are
			// granted only in CallbackBuydog.
			JsonData basket = LitJson.JsonMapper.ToObject(args.purchasedProduct.receipt);
			JsonData payload = LitJson.JsonMapper.ToObject(basket["Payload"].ToString());
			NetworkControl.Send_Buy_Dog(basket["Store"].ToString(), args.purchasedProduct.definition.id, args.purchasedProduct.transactionID, payload["json"].ToString(), payload["signature"].ToString(), CallbackBuydog, CallbackBuydogError);
		}
		else{
			EndBuy();
		}
		
	}
	
	// 구매 처리 완료 후 크리스탈 추가 - 결제 아이템 결과 획득
	public void CallbackBuydog(JsonData item){
		// Adds addBuyPoint directly rather than through AddPoint. The point-refresh delegate still
		// fires, from EndBuy.
		DataControl.Point += addBuyPoint;
		MakeNoticePoint(addBuyPoint);
		IapControl.SendTapjoyPurchaseResult();
		PluginsControl.SendAdwordsPurchase();
		EndBuy();
	}
	
	public void CallbackBuydogError(){
		EndBuy();
	}

	void RemoveOverlay(){
		if (overlay != null){
			// The reference is not cleared here.
			PrefabControl.RemoveObject(overlay);
		}
	}
	
	void MakeBuyOverlay(){
		if (buyOverlay == null){
			buyOverlay = PrefabControl.MakeOverlay(transform.parent);
		}
	}
	
	void RemoveBuyOverlay(){
		if (buyOverlay != null){
			PrefabControl.RemoveObject(buyOverlay);
			// Cleared so the next MakeBuyOverlay creates a fresh overlay.
			buyOverlay = null;
		}
	}
	
	void EndBuy(){
		RemoveBuyOverlay();
		UpdatePointInfo();
	}
	
	public void OnClickClose(){
		RemoveOverlay();
		if (resultDelegate != null){
			resultDelegate();
		}
	}
	
	void UpdatePointInfo(){
		if (resultDelegateUpdatePointInfo != null){
			resultDelegateUpdatePointInfo();
		}
	}
	
	public void OnClickGift(){
		if (DataControl.GetUID() == 0) return;
		MakeBuyOverlay();
		NetworkControl.Send_Set_GiftEvent(DataControl.GetUID().ToString(), CallbackSetGiftEvent, CallbackSetGiftEventError);
	}
	
	void CallbackSetGiftEvent(JsonData item){
		// Runs before the response is checked, so the gift slot is marked claimed even when the
		// server returns no EVENT_POINT.
		EndGiftEvent();
		if (!item.Keys.Contains("EVENT_POINT")){
			MakeNoticeText("EVENT BONUS HAS EXPIRED");
			return;
		}
		AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
	}
	
	void CallbackSetGiftEventError(){
		EndGiftEvent();
	}
	
	void EndGiftEvent(){
		RemoveBuyOverlay();
		
		if (DataControl.EventData.Keys.Contains("GIFT_EVENT")){
			// Setting the value to "0" makes the following SetSlot parse 0 and hide the gift slot.
			DataControl.EventData["GIFT_EVENT"] = "0";
		}
		SetSlot();
	}
	
	public void OnClickSpecial(){
		if (DataControl.GetUID() == 0) return;
		MakeBuyOverlay();
		NetworkControl.Send_Set_SpecialEvent(DataControl.GetUID().ToString(), CallbackSetSpecialEvent, CallbackSetSpecialEventError);
	}
	
	void CallbackSetSpecialEvent(JsonData item){
		// As with the gift bonus, the special slot is cleared before the response is inspected.
		EndSpecialEvent();
		if (!item.Keys.Contains("EVENT_POINT")){
			MakeNoticeText("EVENT BONUS HAS EXPIRED");
			return;
		}
		AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
	}
	
	void CallbackSetSpecialEventError(){
		EndSpecialEvent();
	}
	
	void EndSpecialEvent(){
		RemoveBuyOverlay();
		if (DataControl.EventData.Keys.Contains("SPECIAL_EVENT")){
			DataControl.EventData["SPECIAL_EVENT"] = "0";
		}
		SetSlot();
	}
	
	public void OnClickTime(){
		if (DataControl.EventTime > 0) return; // 시간이 남은 경우
		if (DataControl.GetUID() == 0) return;
		MakeBuyOverlay();
		NetworkControl.Send_Set_TimeEvent(DataControl.GetUID().ToString(), CallbackSetTimeEvent, CallbackSetTimeEventError);
	}
	
	void CallbackSetTimeEvent(JsonData item){
		// SetSlot runs before EventTime is updated. On the next Update the new time differs from
		// printTime 0, so the text is redrawn and the sprite switches to bt_buypoint_1.
		EndTimeEvent();
		if (item.Keys.Contains("EVENT_POINT")){
			AddPoint(Convert.ToInt32(item["EVENT_POINT"].ToString()));
		}
		if (item.Keys.Contains("EVENT_SECOND")){
			DataControl.EventTime = Convert.ToInt32(item["EVENT_SECOND"].ToString());
		}
	}
	
	void CallbackSetTimeEventError(){
		EndTimeEvent();
	}
	
	void EndTimeEvent(){
		RemoveBuyOverlay();
		SetSlot();
	}
	
	void AddPoint(int addPoint){
		// Non-positive amounts change nothing and show no notice.
		if (addPoint > 0){
			DataControl.Point += addPoint;
			UpdatePointInfo();
			MakeNoticePoint(addPoint);
		}
	}
	
	void MakeNoticeText(string text){
		GameObject noticeUI = PrefabControl.MakeNoticeText(transform.parent);
		noticeUI.GetComponentInChildren<Text>().text = text;
	}
	
	void MakeNoticePoint(int point){
		GameObject noticeUI = PrefabControl.MakeNoticePoint(transform.parent);
		noticeUI.GetComponentInChildren<Text>().text = "+ " + point.ToString();
	}
}
