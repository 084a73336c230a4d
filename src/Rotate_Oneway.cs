/*
 * Waits StartDelay seconds, then starts an iTween RotateBy on this object around the selected axis
 * by MoveLength. It uses the time, ease, loop type and delay set in the inspector.
 */
using UnityEngine;
using System.Collections;

public class Rotate_Oneway : MonoBehaviour {

	public enum coordinate {x,y,z};
	public coordinate MoveTo;
	public float StartDelay;

	public float MoveLength;
	public float MoveTime;
	public float MoveDelay;
	public iTween.EaseType easeType;
	public iTween.LoopType loopType;

	IEnumerator Start () {
		
		yield return new WaitForSeconds(StartDelay);
		
		iTween.RotateBy (gameObject, iTween.Hash (MoveTo, MoveLength, "time", MoveTime, "easeType", easeType,"loopType", loopType, "delay", MoveDelay));
		
		yield return null;
	}
}
