/*
 * Animates the player sprite and handles hits and score pickups. Update runs a timer-driven state
 * machine. Holding the mouse button switches to a two-frame walk cycle. Releasing it shows a stop
 * pose, which returns to the two-frame idle cycle after 2.2 seconds. Any hit sets bdamage, which
 * freezes animation and blocks later hits and pickups; nothing in this class clears it.
 */
using UnityEngine;

public class PlayerAniScript : MonoBehaviour {

	public Game p_Game;

	public GameObject ScoreParticle;

	private Rigidbody2D rig;
	private SpriteRenderer sprite;
	
	private AniType ani_type = AniType.Wait;
	
	private float ani_time = 0;
	private bool ani_frame = false;
	
	private Sprite DamageSpr;
	private Sprite FrontSpr01;
	private Sprite FrontSpr02;
	private Sprite WalkSpr01;
	private Sprite WalkSpr02;

	private bool bdamage;

	void Start() {
		rig = GetComponent<Rigidbody2D>();
		sprite = GetComponent<SpriteRenderer>();

		string szPath;
		// SelectChar is zero-based while the asset names start at 01, so SelectChar 2 loads the
		// dog03 sprites.
		int iIndex = DataControl.SelectChar + 1;
		szPath = "Image/Character/dog" + iIndex.ToString("00");

		DamageSpr = Resources.Load(szPath + "_damage", typeof(Sprite)) as Sprite;
		FrontSpr01 = Resources.Load(szPath + "_front_01", typeof(Sprite)) as Sprite;
		FrontSpr02 = Resources.Load(szPath + "_front_02", typeof(Sprite)) as Sprite;
		WalkSpr01 = Resources.Load(szPath + "_walk_01", typeof(Sprite)) as Sprite;
		WalkSpr02 = Resources.Load(szPath + "_walk_02", typeof(Sprite)) as Sprite;

		sprite.sprite = FrontSpr01;
	}

	// Update is called once per frame
	void Update () {

		if (bdamage) return;

		ani_time += Time.deltaTime;

		switch(ani_type) {
		case AniType.Wait:
			// Subtracting keeps the leftover time, so the frame rate holds when a frame
			// overshoots. For example, 0.45 leaves 0.03 toward the next flip.
			if(ani_time > 0.42f) {
				ani_time -= 0.42f;
				
				if (ani_frame)
					sprite.sprite = FrontSpr01;
				else
					sprite.sprite = FrontSpr02;
				
				ani_frame = !ani_frame;
			}
			break;
		case AniType.Walk:
			if(ani_time > 0.18f) {
				ani_time -= 0.18f;
				
				if (ani_frame)
					sprite.sprite = WalkSpr01;
				else
					sprite.sprite = WalkSpr02;
				
				ani_frame = !ani_frame;
			}
			break;
		case AniType.Stop:
			
			// Stop holds one pose and never reduces ani_time; wait_animation resets the timer when
			// it switches.
			if(ani_time > 2.2f) {
				sprite.sprite = FrontSpr01;
				
				wait_animation();
			}
			
			break;
		}
		
		// This runs every frame, but each setter returns early when already in its state, so
		// holding the button does not restart the walk cycle.
		if (Input.GetMouseButton(0)) {
			walk_animation();
		} else {
			stop_animation();
		}

	}

	private void walk_animation() {
		if (ani_type == AniType.Walk) return;

		ani_type = AniType.Walk;
		sprite.sprite = WalkSpr02;
		ani_time = 0;
		ani_frame = true;
	}
	
	private void stop_animation() {
		// Only Walk moves to Stop; Wait, Stop and Damage are left unchanged.
		if (ani_type == AniType.Wait || ani_type == AniType.Stop) return;
		if (ani_type == AniType.Damage) return;
		
		ani_type = AniType.Stop;
		sprite.sprite = WalkSpr01;
		ani_time = 0;
		ani_frame = false;
	}
	
	private void wait_animation() {
		if (ani_type == AniType.Wait) return;
		
		ani_type = AniType.Wait;
		sprite.sprite = FrontSpr01;
		ani_time = 0;
		ani_frame = false;
	}
	
	private void damage_animation() {
		if (ani_type == AniType.Damage) return;
		
		ani_type = AniType.Damage;
		sprite.sprite = DamageSpr;
		ani_time = 0;
		ani_frame = false;
	}
	public void damage_animation(Direction CollisionDirection) {
		if(bdamage)
			return;

		bdamage = true;
		// Left hits flip the sprite and push right, and right hits push left without flipping;
		// both use a force of 200. Top hits only play a sound.
		switch(CollisionDirection) {
		case Direction.Top:
			Debug.Log ("top");
			SfxControl.Play("doghit_1");
			break;
		case Direction.Left:
			Debug.Log ("left");
			SfxControl.Play("doghit_2");
			transform.GetComponent<SpriteRenderer> ().flipX = true;
			rig.AddForce (Vector3.right * 200);
			break;
		case Direction.Right:
			Debug.Log ("right");
			SfxControl.Play("doghit_2");
			rig.AddForce (Vector3.left * 200);

			break;
		}

		damage_animation ();
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		// Once damaged, score triggers are ignored.
		if(bdamage)
			return;
		
		if (other.gameObject.tag == "score") {
			SfxControl.Play("score");
			Instantiate(ScoreParticle, other.transform.position, Quaternion.identity);
			// Deactivating the trigger object stops it from scoring a second time.
			other.gameObject.SetActive(false);
			p_Game.AddScore();
		}
	}
}
