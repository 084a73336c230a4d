/*
 * Moves the background, obstacles and line down together while the mouse button is held and the
 * game is not over, and wraps the background so it loops.
 */
using UnityEngine;

public class ScrollScript : MonoBehaviour {

	public GameObject BG;
	public GameObject Obstacle;
	public GameObject Line;

	private Game p_Game;

	private Transform bgTr;
	private Transform obstacleTr;
	private Transform lineTr;

	public float forwardMovementSpeed = 0.1f;

	void Start () {
		p_Game = GameObject.Find("Game").gameObject.GetComponent<Game>();

		bgTr = BG.transform;
		obstacleTr = Obstacle.transform;
		lineTr = Line.transform;
	}

	void Update () {
		if (!p_Game.bGameOver) {
			if (Input.GetMouseButton (0)) {
				// Speed is scaled by frame time and by 50. For example, 0.1 at 60 fps moves about
				// 0.083 units per frame.
				float fAddPosY = forwardMovementSpeed * Time.deltaTime * 50;
				bgTr.localPosition = new Vector3 (bgTr.localPosition.x, bgTr.localPosition.y - fAddPosY, bgTr.localPosition.z);
				obstacleTr.localPosition = new Vector3 (obstacleTr.localPosition.x, obstacleTr.localPosition.y - fAddPosY, obstacleTr.localPosition.z);
				lineTr.localPosition = new Vector3 (lineTr.localPosition.x, lineTr.localPosition.y - fAddPosY, lineTr.localPosition.z);
			}
			
			if(bgTr.localPosition.y <= -8) {
				// Adding 8 instead of resetting to 0 keeps the overshoot, so -8.05 becomes -0.05.
				float fSubPosY = (bgTr.localPosition.y + 8);
				bgTr.localPosition = new Vector3 (bgTr.localPosition.x, fSubPosY, bgTr.localPosition.z);
			}
		}
	}
}
