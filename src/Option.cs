/*
 * An options popup that pauses the game while it is open. Start saves the current time scale and
 * sets it to 0. Every close path removes the overlay and the popup and restores the saved scale.
 * The lobby button also clears the continue state before switching to the main scene.
 */
using UnityEngine;

public class Option : MonoBehaviour {
    [HideInInspector]
    public GameObject overlay = null;

    Transform thisTr = null;

    float timeScale = 0;

    void Awake() {
        thisTr = transform;
    }

    void Start() {
        timeScale = Time.timeScale;
        Time.timeScale = 0;
    }

    private void CloseOption() {
        CloseOverlay();
        PrefabControl.RemoveObject(gameObject);
        Time.timeScale = timeScale;
    }

    private void CloseOverlay() {
        if (overlay != null) {
            PrefabControl.RemoveObject(overlay);
        }
    }

    public void OnClickCloseButton() {
        CloseOption();
    }

    public void OnClickLobbyButton() {
        DataControl.IsContinue = false;
        DataControl.ContinueCount = 0;
        CloseOption();
        SceneControl.MoveMainScene(thisTr.parent);
    }
}
