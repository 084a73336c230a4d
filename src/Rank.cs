/*
 * Controls the ranking screen. Three tabs (global, country and friends) switch which slot list,
 * tab highlight and own-info panel are visible, and Escape or the Main button leaves for the main
 * scene. A Facebook toggle runs a chain on login: Login, then LoadUserInfo, then a server send.
 * The server reply stores the Facebook id, refreshes the global and country rows in place, and
 * polls until friend data is ready before rebuilding the friends list. An overlay stays up from
 * the start of login until the chain reports its result.
 */
using UnityEngine;
using System.Collections;
using LitJson;

public class Rank : MonoBehaviour {

	public	GameObject	ui;
	/// <summary>
	/// This is cached in Awake so it is ready before Start and every handler that passes it to
	/// SceneControl or PrefabControl.
	/// </summary>
	private Transform	uiTr;

	public GameObject	Tab_Global_Off;
	public GameObject	Tab_Global_On;
	public GameObject	Tab_Country_Off;
	public GameObject	Tab_Country_On;
	public GameObject	Tab_Friends_Off;
	public GameObject	Tab_Friends_On;

	public GameObject 	Slot_Global;
	public GameObject 	Slot_Country;
	public GameObject 	Slot_Friends;

	public GameObject	FaceBook_On;

	public GameObject	GlobalMyInfo;
	public GameObject	CountryMyInfo;



	/// <summary>
	/// Index of the visible tab: 0 for global, 1 for country and 2 for friends. It starts at 0, so
	/// clicking global first changes nothing.
	/// </summary>
	private int			SceneNum;
	private GameObject 	Overlay;
	/// <summary>
	/// This is non-null while a quit popup exists; Escape then closes the popup instead of leaving
	/// the screen.
	/// </summary>
	private GameObject	rankQuit;





	void Awake() {
		uiTr = ui.transform;
	}

	void Start () {
		SceneControl.EnterScene( this.gameObject, uiTr);

		// The Facebook indicator mirrors the login state found on entry.
		FaceBook_On.SetActive(FacebookControl.IsLoggedIn());

		DataControl.CheckFriendData();
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if(rankQuit != null)
			{
				rankQuit.GetComponent<RankQuit>().OnClickClose();
			}

			else
			{
				OnClickMain();
			}
		}
	}



	/// ====================================================================================
	/// 기본 작업 관련 버튼들
	/// ====================================================================================
	public void OnClickMain()
	{
		SceneControl.MoveMainScene(uiTr);
	}



	/// ====================================================================================
	/// RankQuit 관련 코드들
	/// ====================================================================================
	private void MakeRankQuit()
	{
		// Only one popup is made, and its close callback is wired once at creation.
		if (rankQuit == null) {
			rankQuit = PrefabControl.MakeRankQuit(uiTr);
			rankQuit.GetComponent<RankQuit>().resultDelegate = new RankQuit.ResultDelegate(CallbackRankQuit);
		}
	}

	private void CallbackRankQuit()
	{
		// The popup and any overlay are cleared before the scene switch so that neither stays
		// referenced.
		RemoveRankQuit();
		RemoveOverlay();

		SceneControl.MoveMainScene(uiTr);
	}

	private void RemoveRankQuit()
	{
		if (rankQuit != null) {
			PrefabControl.RemoveObject(rankQuit);
			rankQuit = null;
		}
	}

	/// ====================================================================================
	/// Tab 관련 코드들
	/// ====================================================================================
	/// <summary>
	/// Global 슬롯을 생성 합니다.
	/// </summary>
	public void OnClickGlobal()
	{
		// Objects are toggled only when switching from another tab, so re-clicking the active tab
		// changes nothing. Both other tabs are hidden whichever one was showing.
		if(SceneNum != 0)
		{
			CountryMyInfo.SetActive(false);
			GlobalMyInfo.SetActive(true);

			Tab_Country_On.SetActive(false);
			Tab_Friends_On.SetActive(false);
			
			Slot_Country.SetActive(false);
			Slot_Friends.SetActive(false);
			
			Tab_Global_On.SetActive(true);
			Slot_Global.SetActive(true);
		}
		
		SceneNum = 0;
	}

	/// <summary>
	/// Country 슬롯을 생성 합니다.
	/// </summary>
	public void OnClickCountry()
	{
		if(SceneNum != 1)
		{
			GlobalMyInfo.SetActive(false);
			CountryMyInfo.SetActive(true);

			Tab_Global_On.SetActive(false);
			Tab_Friends_On.SetActive(false);

			Slot_Global.SetActive(false);
			Slot_Friends.SetActive(false);

			Tab_Country_On.SetActive(true);
			Slot_Country.SetActive(true);
		}

		SceneNum = 1;
	}

	/// <summary>
	/// Friends 슬롯을 생성 합니다.
	/// </summary>
	public void OnClickFriends()
	{
		if(SceneNum != 2)
		{
			GlobalMyInfo.SetActive(false);
			CountryMyInfo.SetActive(false);

			Tab_Global_On.SetActive(false);
			Tab_Country_On.SetActive(false);

			Slot_Global.SetActive(false);
			Slot_Country.SetActive(false);

			Tab_Friends_On.SetActive(true);
			Slot_Friends.SetActive(true);
		}

		SceneNum = 2;
	}
	public void OnFaceBook_Login()
	{
		// If not logged in, the overlay is shown and the login chain starts. If logged in, the
		// indicator is hidden, the user is logged out and the server is sent a delete, whose reply
		// also goes to Recv_Facebook_ID.
		if(!FacebookControl.IsLoggedIn())
		{
			MakeOverlay();
			FacebookControl.Login(CallbackFacebookLogin);
		}

		else
		{
			FaceBook_On.SetActive(false);
			FacebookControl.LogOut();

			NetworkControl.Send_Facebook_Delete(Recv_Facebook_ID);
		}
	}
	
	void CallbackFacebookLogin(bool result)
	{
		// Only a successful login loads the user info; a failed login goes straight to
		// ResultFacebookLogin, which logs out again.
		if(result == true)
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
		if(result == true)
		{
			// The server send does not wait for a reply. ResultFacebookLogin runs right away with
			// the same result, so the overlay is removed before the reply arrives.
			NetworkControl.Send_Facebook(Recv_Facebook_ID);
		}
		ResultFacebookLogin(result);
	}
	
	void ResultFacebookLogin(bool result)
	{
		if(result == true)
		{
			// A successful login marks the Tongsuri character as usable.
			DataControl.SetUsableChar((int)CharacterKind.Tongsuri, true);
		}
		
		else
		{
			FacebookControl.LogOut();
		}
		
		RemoveOverlay();
		// The indicator ends up matching the result: on for success, and off after the fallback
		// logout.
		FaceBook_On.SetActive(result);
	}


	private void MakeOverlay()
	{
		// Only one overlay is kept, so repeated calls reuse the existing one.
		if(Overlay == null)
		{
			Overlay = PrefabControl.MakeOverlay(uiTr);
		}
	}
	
	private void RemoveOverlay()
	{
		if(Overlay != null)
		{
			PrefabControl.RemoveObject(Overlay);
			Overlay = null;
		}
	}


	void Recv_Facebook_ID(JsonData item)
	{
		// The reply's FB_ID is stored and friend data is checked again before the global and
		// country rows are refreshed in place.
		DataControl.SetMyFacebookID( item["FB_ID"].ToString() );

		DataControl.CheckFriendData();

		Slot_Global.GetComponent<GlobalSlot>().GlobalSlot_Data_Update();
		Slot_Country.GetComponent<CountrySlot>().CountrySlot_Data_Update();

		StartCoroutine(UpdateFriendSlot());
	}

	IEnumerator UpdateFriendSlot()
	{
		// This polls up to 100 times at 0.1 s intervals, about 10 s in all, and rebuilds the
		// friends list as soon as the Facebook load is done. If the load never finishes, the list
		// is left as it was.
		int i_count = 100;
		for(int i = 0 ; i < i_count ; i++)
		{
			if(DataControl.IsFacebookLoadDone() == true)
			{
				Slot_Friends.GetComponent<FriendsSlot>().MakeFriendsSlot();
				break;
			}
			
			yield return new WaitForSeconds(0.1f);
		}
	}

}
