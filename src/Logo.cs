/*
 * Runs the startup splash. It initializes the purchase, data and social login services. Scene
 * loading waits until the login callback chain has finished; then the logo sound plays and the
 * main scene loads.
 */
using UnityEngine;
using System.Collections;

public class Logo : MonoBehaviour {
	public GameObject ui;
	public GameObject field;

	private Transform uiTr;
	
	void Awake() {
		uiTr = ui.transform;
		Application.targetFrameRate = 60;
	}

	void Start() {
		SceneControl.EnterScene( this.gameObject, uiTr );
		
		IapControl.Init();
		DataControl.Init();
		FacebookInit();
		TnkAd.Plugin.Instance.applicationStarted ();
	}

	private void FacebookInit() {
		FacebookControl.Init( CallbackFacebookInit );
	}

	/// <summary>
	/// Only a successful init with a user already logged in goes on to load user info. Every other
	/// path goes straight to scene loading, and a failed user info load logs the user out first.
	/// </summary>
	private void CallbackFacebookInit( bool result ) {
		if(result == true) {
			if(FacebookControl.IsLoggedIn ()) {
				FacebookControl.LoadUserInfo(CallbackFacebookLoadUserInfo);
				return;
			}
		}
	
		StartCoroutine( LoadScene() );
	}

	private void CallbackFacebookLoadUserInfo( bool result ) {
		if (result == false) {
			FacebookControl.LogOut ();
		} else {
			DataControl.CheckFriendData ();
		}
		
		StartCoroutine( LoadScene() );
	}

	IEnumerator LoadScene()
	{
		yield return new WaitForSeconds(0.5f);
		SfxControl.Play( "logo" );
		
		yield return new WaitForSeconds(1.0f);
		
		SceneControl.MoveMainScene(uiTr);
	}
}
