/*
 * Destroys its own GameObject destroyTime seconds after Start, one second by default.
 */
using UnityEngine;

public class SelfDestroy : MonoBehaviour
{
    public float destroyTime = 1.0f;
    void Start()
    {
        Destroy(gameObject, destroyTime);
    }
}
