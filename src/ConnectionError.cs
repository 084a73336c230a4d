/*
 * Closes a connection error popup, calling its optional callback once before removing the popup
 * object.
 */
using UnityEngine;

public class ConnectionError : MonoBehaviour {
	public delegate void ResultDelegate();
	public ResultDelegate resultDelegate;

	public void OnClickOk() {
		if(resultDelegate != null)
			resultDelegate();

		resultDelegate = null;

		PrefabControl.RemoveObject(gameObject);
	}
}
