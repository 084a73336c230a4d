/*
 * Drives a promotional popup whose button becomes clickable half a second after start. A click
 * reports the promotion id to ServiceControl and opens the stored link. Either a click or a close
 * runs the optional callback, then destroys the popup together with the overlay its creator handed
 * to it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class JalterenGameAds : MonoBehaviour {
    public delegate void ResultDelegate();

    public Button gameAdsButton;
    public Image gameAdsImage;

    public string urlLink;
    public string clickGameId;

    public ResultDelegate resultDelegate = null;

    [HideInInspector]
    public GameObject overlay = null;

    void Start() {
        StartCoroutine(LoadAds());
    }

    IEnumerator LoadAds() {
        yield return new WaitForSeconds(0.5f);

        gameAdsButton.interactable = true;
    }

    public void OnClickAds() {
        ServiceControl.Send_ClickPromotion(clickGameId);
        Application.OpenURL(urlLink);

        if (resultDelegate != null) {
            resultDelegate();
        }

        SelfDestroy();
    }

    public void OnClickClose() {
        if (resultDelegate != null) {
            resultDelegate();
        }
        
        SelfDestroy();
    }

    private void SelfDestroy() {
        if (overlay != null) {
            Destroy(overlay);
        }
        Destroy(gameObject);
    }
}
