/*
 * After StartDelay seconds, starts an iTween MoveBy of MoveLength keyed by MoveTo, with the set
 * time, easing, loop type and an extra delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Move_Oneway : MonoBehaviour
{
    public enum coordinate
    {
        x,
        y,
        z
    };
    public coordinate MoveTo;
    public float StartDelay = 0.0f;
    public float MoveLength;
    public float MoveTime;
    public float MoveDelay = 0.0f;
    public iTween.EaseType easeType;
    public iTween.LoopType loopType;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(StartDelay);

        iTween.MoveBy(gameObject, iTween.Hash(MoveTo, MoveLength, "time", MoveTime, "easeType", easeType, "loopType", loopType, "delay", MoveDelay));

        yield return null;
    }
}
