/*
 * Close handler that invokes resultDelegate, if one is registered, when called.
 */
using UnityEngine;

public class RankQuit : MonoBehaviour {

	public delegate void ResultDelegate();

	public ResultDelegate resultDelegate;

	public void OnClickClose()
	{
		if (resultDelegate != null)
		    resultDelegate();
	}
}
