using UnityEngine;

public class DestroyTime : MonoBehaviour {

    public float fTime;

    // Use this for initialization
    void Start () {
        // The lifetime counts from Start, so zero removes the object almost at once.
        Destroy(gameObject, fTime);
	}
}
