/*
 * Reports collisions with obstacle-tagged objects to the player script with this detector's side,
 * then notifies the game.
 */
using UnityEngine;

public class PlayerDetectScript : MonoBehaviour {

	public PlayerAniScript p_PlayerScript;
	public Direction CollisionDirection;

	void Start () {
	
	}

	void OnCollisionEnter2D(Collision2D other) {

		if (other.gameObject.tag == "obstacle") {
			p_PlayerScript.damage_animation(CollisionDirection);
			p_PlayerScript.p_Game.Hit ();
		}

	}
}
