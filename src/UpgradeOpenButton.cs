using UnityEngine;

public class UpgradeOpenButton : MonoBehaviour {
	public GameObject activeUI;		// 비활성화 시키려는 목록.
	public GameObject activeImage;	// 이미지 껐다켰다. 

	public void onClick() {
		if (activeUI == null) 	return;


	}
}
