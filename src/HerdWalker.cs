/*
 * Moves the object along a looping lane: each frame it advances at mySpeed with animator speed
 * scaled to match, and once local z passes spawnDistance it is sent back to the far end.
 */
using UnityEngine;

public class HerdWalker : MonoBehaviour {
	[SerializeField]
	private const float myRange=22;
	[SerializeField]
	private float mySpeed;
	[SerializeField]
	public float AnimatorSpeedMultiple                   = 0.55f;		// Multiplier to balance moving speed and animator walking speed
	Animator animator;
	FootPlacement footplacer;
	// Use this for initialization
	void Start () {
		respawn=false;
		footplacer = GetComponent<FootPlacement>();


		animator = GetComponent<Animator>();
		animator.speed =  AnimatorSpeedMultiple * mySpeed;
	}

	[SerializeField]
	private float spawnDistance=66;
	bool respawn;
	// Update is called once per frame
	void Update () {

		animator.speed =  AnimatorSpeedMultiple * mySpeed;
		if (respawn) {
			// The wrap is deferred from the previous frame's check, so with spawnDistance 66 the
			// walker jumps from past 66 to -66.
			transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y,spawnDistance*-1);
			respawn=false;
		}
		transform.Translate (this.transform.parent.forward * mySpeed*-1 * Time.smoothDeltaTime);
		
		if (transform.localPosition.z>spawnDistance) {
			// FootPlacement is optional; when it is present, both foot-down flags are cleared
			// before the jump.
			if (footplacer != null) {
				footplacer.FootDownLeft=false;
				footplacer.FootDownRight=false;
			}
			respawn=true;
		}
	}
}
