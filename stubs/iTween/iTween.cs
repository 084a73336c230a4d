// A small working replacement for the iTween tweening library: MoveBy and RotateBy with linear
// easing, after "delay", over "time", looping as "looptype" says. A disabled iTween stops.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear }
    public enum LoopType { none, loop, pingPong }

    bool rotate;
    Vector3 amount;
    float time = 1, delay, elapsed;
    LoopType loopType;
    Vector3 applied;

    /// <summary>Keys become lower-case strings, so an axis enum reads as "x", "y" or "z".</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i].ToString().ToLower()] = args[i + 1];
        return hash;
    }

    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, false); }

    /// <summary>The amounts are whole turns, as in iTween: 1 is 360 degrees.</summary>
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, true); }

    static void Launch(GameObject target, Hashtable args, bool rotate)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.rotate = rotate;
        tween.amount = new Vector3(Get(args, "x", 0), Get(args, "y", 0), Get(args, "z", 0)) * (rotate ? 360 : 1);
        tween.time = Get(args, "time", 1);
        tween.delay = Get(args, "delay", 0);
        if (args["looptype"] is LoopType loop) tween.loopType = loop;
    }

    static float Get(Hashtable args, string key, float fallback)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : fallback;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = elapsed - delay;
        if (t < 0) return;
        float fraction;
        if (loopType == LoopType.loop) fraction = (t % time) / time;
        else if (loopType == LoopType.pingPong) { fraction = (t % (2 * time)) / time; if (fraction > 1) fraction = 2 - fraction; }
        else fraction = Math.Min(1, t / time);

        Vector3 step = amount * fraction - applied;
        applied = amount * fraction;
        if (rotate) transform.localEulerAngles = transform.localEulerAngles + step;
        else transform.localPosition = transform.localPosition + step;
        if (loopType == LoopType.none && t >= time) Destroy(this);
    }
}
