/*
 * Runs the quit dialog. Closing it removes the overlay its creator supplied and then fires the
 * result callback. Quitting removes the ad, covers the screen with the dialog's own overlay, and
 * exits the application after a 0.2 second coroutine wait. The creator fills in overlay and
 * moreAppsUrl, and both stay hidden in the inspector.
 */
using UnityEngine;
using System.Collections;

public class GameQuit : MonoBehaviour {
	public delegate void ResultDelegate();

	[HideInInspector]
	public GameObject overlay;
	[HideInInspector]
	public string moreAppsUrl;

	public ResultDelegate resultDelegate;
	private GameObject quitOverlay;
	
	public void OnClickClose() {
		RemoveOverlay ();
		ExcuteResultDelegate ();
	}
	
	public void OnClickMoreApps() {
		Application.OpenURL (moreAppsUrl);
	}

	public void OnClickQuit() {
		AdControl.RemoveAd ();
		MakeQuitOverlay();
		StartCoroutine (CoroutineApplicationQuit ());
	}

	IEnumerator CoroutineApplicationQuit() {
		yield return new WaitForSeconds (0.2f);
		RemoveQuitOverlay ();
		Application.Quit ();
	}

	void RemoveOverlay() {
		if (overlay != null) {
			PrefabControl.RemoveObject (overlay);
		}
	}
	
	void ExcuteResultDelegate() {
		if (resultDelegate != null) {
			resultDelegate ();
		}
	}

	void MakeQuitOverlay() {
		if (quitOverlay == null) {
			quitOverlay = PrefabControl.MakeOverlay (transform.parent);
		}
	}
	
	void RemoveQuitOverlay() {
		if (quitOverlay != null) {
			PrefabControl.RemoveObject (quitOverlay);
			quitOverlay = null;
		}
	}
}
