/*
 * Destroys its object once it sits more than distance units below the main camera's y. The
 * isDestroy flag stops Destroy repeating during the short delay.
 */
using UnityEngine;

public class DestroyObjectByCamera : MonoBehaviour {

    public float distance = 4.5f;
    Transform thisTr;
    Transform cameraTr;
    bool isDestroy = false;
    
    void Start () {
        thisTr = transform;
        cameraTr = Camera.main.transform;
    }
    
    // Update is called once per frame
    void Update () {
        if (!isDestroy){
            if (cameraTr.position.y - thisTr.position.y > distance){
                isDestroy = true;
                Destroy(gameObject, 0.01f);
            }
        }
    }
}
