// The host's stand-in for 2D physics: it delivers the contacts that the player's commands name, and
// the Destroyer's trigger contacts, through SendMessage as Unity's physics does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Contact
{
    static GameObject Lowest(string tag)
    {
        return Engine.Live.Where(g => g.activeInHierarchy && g.tag == tag).OrderBy(g => g.transform.position.y).FirstOrDefault();
    }

    /// <summary>The dog touches the next score item.</summary>
    public static string Score()
    {
        PlayerAniScript dog = Engine.Live.Select(g => g.GetComponent<PlayerAniScript>()).FirstOrDefault(p => p != null);
        GameObject item = Lowest("score");
        if (dog == null || item == null) return "score: nothing to touch";
        dog.SendMessage("OnTriggerEnter2D", item.GetComponent<Collider2D>());
        return "score: touched " + item.transform.parent.name;
    }

    /// <summary>The nearest obstacle touches the dog's left, right or top side.</summary>
    public static string Hit(string side)
    {
        Direction direction;
        if (!Enum.TryParse(side, true, out direction)) return "hit: left, right or top";
        PlayerDetectScript detect = Engine.Live.Select(g => g.GetComponent<PlayerDetectScript>()).FirstOrDefault(d => d != null && d.CollisionDirection == direction);
        GameObject obstacle = Lowest("obstacle");
        if (detect == null || obstacle == null) return "hit: nothing to touch";
        detect.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = obstacle });
        return "hit: " + obstacle.name + " from the " + side;
    }
}

/// <summary>A trigger across the bottom of the field: each object with a Collider2D that moves below
/// it enters it once.</summary>
public class BelowTrigger : MonoBehaviour
{
    readonly HashSet<GameObject> below = new HashSet<GameObject>();

    void Update()
    {
        foreach (Collider2D c in Engine.Live.Where(o => o.activeInHierarchy && o != gameObject).Select(o => o.GetComponent<Collider2D>()).Where(c => c != null && c.transform.position.y < transform.position.y).ToList())
            if (below.Add(c.gameObject)) SendMessage("OnTriggerEnter2D", c);
    }
}
