/*
 * Controls the main menu. On entry it shows either a server-driven promotion popup or a banner ad,
 * and it scrolls the background every frame. Button clicks go to sound toggling, ranking, store
 * pages and child popups. The promotion path is a callback chain: a request, then an image
 * download. A failure or incomplete reply at any step falls back to the banner. Overlay,
 * jalterenGameAds and gameQuit each hold at most one live instance: their Make methods do nothing
 * while one exists, and the Remove methods or result callbacks clear the field.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Text;
using LitJson;

public class Main : MonoBehaviour {
	public GameObject ui;
	public GameObject field;
	public Transform bgTr;
	public Image soundButtonImage;

	public string androidLeaderBoard;
	public string iosLeaderBoard;
	public string androidRecommend;
	public string iosRecommend;
	public string version;
	public string gameNumber;

	public string trakingId = "YOUR_TRACKING_ID";
	public string conversionLabel = "YOUR_CONVERSION_LABEL";

	private Transform uiTr;
	public Transform serviceUI;
	public GameObject MaintenanceUI;
	public GameObject DisableUI;

	private GameObject Overlay;
	private GameObject jalterenGameAds;
	private GameObject gameQuit;
	/// <summary>
	/// Stays false until the half-second wait in LoadScene ends, so Escape is ignored while the
	/// scene is entering.
	/// </summary>
	private bool isLoad = false;

	private string moreAppsUrl = "http://moreapps.example/moreapps.php?OS=0";

	private string promotionUrlLink = string.Empty;
	private string promotionClickGameId = string.Empty;

	void Awake() {
		uiTr = ui.transform;
		DataControl.AndroidRecommend = androidRecommend;
		DataControl.IosRecommend = iosRecommend;
		AdControl.Init();

		PluginsControl.Init ( DataControl.AndroidRecommend, trakingId, conversionLabel);
	}
	
	void Start() {
		SceneControl.EnterScene (gameObject, uiTr);

		StartCoroutine ( LoadScene() );
	}
	
	void Update() {
		// Escape closes the promotion popup first, then the quit dialog, and opens a new quit
		// dialog only when neither is showing.
		if ( isLoad && Input.GetKeyDown( KeyCode.Escape ) ) {
			if( jalterenGameAds != null ) {
				jalterenGameAds.GetComponent<JalterenGameAds> ().OnClickClose ();
				return;
			}
			if( gameQuit != null ) {
				gameQuit.GetComponent<GameQuit> ().OnClickClose ();
				return;
			}
			MakeGameQuit();
		}

		// The background drops one unit per frame and snaps back at -800. For example, -800 resets
		// to 0 and becomes -1 in the same frame.
		if(bgTr.localPosition.y <= -800) {
			bgTr.localPosition = new Vector3(0, 0, 0);
		}
		bgTr.localPosition = new Vector3(bgTr.localPosition.x, bgTr.localPosition.y - (1), bgTr.localPosition.z);
	}
	
	IEnumerator LoadScene() {
		SetSoundButton();
		
		yield return new WaitForSeconds(0.5f);

		isLoad = true;

		CheckAds();
		DataControl.CheckAdsId();
		BgmControl.Play("bgm_main");
	}

	private void CheckAds() {
		// The promotion is tried only when IsOpenJalterenGameAds is false, the user id is nonzero
		// and the play count is at least 10. Otherwise the banner shows at once.
		if (DataControl.IsOpenJalterenGameAds == false
		    && DataControl.GetUID() != 0
		    && DataControl.PlayCount >= 10) {
			OpenPromotion ();
		} else {
			CreateAds();
		}
	}

	private void CreateAds() {
		AdControl.ShowBanner();
	}
	
	private void OpenPromotion() {
		// The flag is set before the request, so a failed request still counts as opened.
		DataControl.IsOpenJalterenGameAds = true;
		MakeOverlayLayter1Sec();
		ServiceControl.Send_Promotion( DataControl.GetUID().ToString(), CallbackPromotion, CallbackPromotionError);
	}
	
	private void CallbackPromotion( JsonData item ) {
		RemoveOverlay();

		// A reply missing any of the three keys shows the banner instead of a promotion.
		if( item.Keys.Contains("URLLINK") == false ) {
			CreateAds();
			return;
		}

		if( item.Keys.Contains("IMAGELINK") == false ) {
			CreateAds();
			return;
		}

		if( item.Keys.Contains("CLICKGAMEID") == false ) {
			CreateAds();
			return;
		}

		// Kept in fields because they are only needed once the image download callback returns.
		promotionUrlLink = item ["URLLINK"].ToString ();
		promotionClickGameId = item ["CLICKGAMEID"].ToString ();

		ServiceControl.SendGetPromotionTexture ( item["IMAGELINK"].ToString(), CallbackGetPromotionTexture , CallbackGetPromotionTextureError );
	}

	private void CallbackPromotionError() {
		RemoveOverlay();
		CreateAds();
	}

	private void CallbackGetPromotionTexture( Texture2D texture ) {
		RemoveOverlay();

		// A null texture is handled like a download error.
		if (texture != null) {
			MakeJalterenGameAds( promotionUrlLink, promotionClickGameId, texture );
		} else {
			CreateAds();
		}
	}

	private void CallbackGetPromotionTextureError() {
		RemoveOverlay();
		CreateAds();
	}

	private void MakeJalterenGameAds( string url, string clickGameId, Texture2D texture ) {
		// Does nothing while a promotion popup already exists.
		if (jalterenGameAds == null) {
			jalterenGameAds = PrefabControl.MakeJalterenGameAds(uiTr);
			JalterenGameAds script = jalterenGameAds.GetComponent<JalterenGameAds>();
			script.urlLink = url;	
			script.clickGameId = clickGameId;
			script.gameAdsImage.sprite = Sprite.Create( texture,  new Rect(0F, 0F, texture.width, texture.height), new Vector2( 0.5f, 0.5f ) );
			script.resultDelegate = ResultJalterenGameAds;
		}
	}

	/// <summary>
	/// Called by the popup when it closes. Clearing the field lets Escape reach the quit dialog,
	/// and the banner takes the popup's place.
	/// </summary>
	private void ResultJalterenGameAds() {
		if (jalterenGameAds != null) {
			jalterenGameAds = null;
		}
		CreateAds ();
	}
	
	public void OnClickStartButton() {
		BgmControl.Stop();
		SceneControl.MoveGameScene(uiTr);
	}

	public void OnClickSoundButton() {
		BgmControl.ToggleOnOff();
		SfxControl.ToggleOnOff();
		// Music and effects are toggled together, and the music restarts only if it ended up on.
		if(BgmControl.IsOn()) {
			BgmControl.Play("bgm_main");
		}

		SetSoundButton();
	}

	void SetSoundButton() {
		if(BgmControl.IsOn()) {
			soundButtonImage.sprite = Resources.Load<Sprite>("Image/Main/bt_sound_on");
		} else {
			soundButtonImage.sprite = Resources.Load<Sprite>("Image/Main/bt_sound_off");
		}
	}

	public void OnClickRanking() {
		MakeOverlay ();
		// The overlay stays until one of the two ranking callbacks removes it.
		NetworkControl.Send_Get_Ranking (Recv_Get_Ranking, Recv_Get_Ranking_Error);
	}

	private void Recv_Get_Ranking( JsonData item ) {
		RemoveOverlay ();
		// Unity's overloaded equality makes a destroyed component compare equal to null, so the
		// scene change is skipped if this menu is gone.
		if (this == null) {
			return;
		}

		// Must be stored before CheckHighScore, which reads MY_DATA from RankData.
		DataControl.RankData = item;
		CheckHighScore (item);
		SceneControl.MoveRankScene(uiTr);
	}

	private void CheckHighScore( JsonData item ) {
		if (item == null)
		{
			return;
		}

		JsonData m_Data = DataControl.RankData["MY_DATA"];

		if (m_Data == null)
		{
			return;
		}

		int m_Best_Score = DataControl.Best_Score;
		int m_Rank_Score = System.Convert.ToInt32( m_Data["SCORE"].ToString());

		// Only a local best higher than the ranked score is uploaded. For example, best 120
		// against ranked 100 sends 120, and equal scores send nothing.
		if (m_Rank_Score < m_Best_Score) {
			NetworkControl.Send_HighScore( m_Best_Score );
		}
	}

	private void Recv_Get_Ranking_Error() {
		RemoveOverlay ();
		PrefabControl.MakeConnectionError (serviceUI);
	}

	public void OnClickRecommend() {
		StringBuilder urlString = new StringBuilder ();

		urlString.AppendFormat ("market://details?id={0}", DataControl.AndroidRecommend);
		
		Application.OpenURL (urlString.ToString ());

		// Character index 3 becomes usable as soon as the store page opens; SelectDogScript shows
		// the rate button for it while it is locked.
		DataControl.SetUsableChar (3, true);
	}

	public void OnClickLike() {
		Application.OpenURL ("https://www.facebook.com/profile.php?id=000000000000000");
		
		// Unlocks character index 4, whose locked state shows the like button in SelectDogScript.
		DataControl.SetUsableChar (4, true);
	}

	public void OnClickMoreApps() {
		Application.OpenURL (moreAppsUrl);
	}

	public void OnClickMaintenanceUI() {
		MaintenanceUI.SetActive (true);
	}

	public void OnCloseMaintenanceUI() {
		MaintenanceUI.SetActive (false);
	}
	
	public void OnClickDisableUI() {
		DisableUI.SetActive (true);
	}
	
	public void OnCloseDisableUI() {
		DisableUI.SetActive (false);
	}

	#region overlay
	/// <summary>
	/// Same as MakeOverlay, but also enables the overlay's Animator. Only the promotion request
	/// uses it.
	/// </summary>
	private void MakeOverlayLayter1Sec() {
		if( Overlay == null ) {
			Overlay = PrefabControl.MakeOverlay( uiTr );
			Overlay.GetComponent<Animator>().enabled = true;
		}
	}
	
	private void MakeOverlay() {
		if( Overlay == null ) {
			Overlay = PrefabControl.MakeOverlay( uiTr );
		}
	}
	
	/// <summary>
	/// Does nothing when no overlay exists, so every callback can call it without checking.
	/// </summary>
	private void RemoveOverlay() {
		if( Overlay != null ) {
			PrefabControl.RemoveObject( Overlay );
			Overlay = null;
		}
	}
	#endregion

	#region gameQuit
	
	/// <summary>
	/// Creates the quit dialog once, wires its close callback and link, and shows a native ad at
	/// offset (0, -70, 0) under uiTr.
	/// </summary>
	private void MakeGameQuit() {
		if (gameQuit == null) {
			gameQuit = PrefabControl.MakeGameQuit(uiTr);
			GameQuit script = gameQuit.GetComponent<GameQuit>();
			script.resultDelegate = CallbackGameQuit;
			script.moreAppsUrl = moreAppsUrl;
			MakeNativeAd();
		}
	}
	
	/// <summary>
	/// The dialog calls this on close: the native ad is removed and the field cleared, so Escape
	/// can open the dialog again.
	/// </summary>
	private void CallbackGameQuit() {
		RemoveNativeAd();
		RemoveGameQuit();
	}

	private void RemoveGameQuit() {
		if (gameQuit != null) {
			PrefabControl.RemoveObject(gameQuit);
			gameQuit = null;
		}
	}

	private void MakeNativeAd() {
		AdControl.ShowNative( uiTr, new Vector3(0, -70, 0));
	}
	
	private void RemoveNativeAd() {
		AdControl.CloseNative();
	}
	#endregion
}
