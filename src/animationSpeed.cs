using UnityEngine;

public class animationSpeed : MonoBehaviour {

	public Animation anim;
	public float animationMultiplier;

	// Use this for initialization
	void Start () {
	
	}

	// Update is called once per frame
	void Update () {
		// This runs every frame and replaces any Animation assigned in the Inspector.
		anim = GetComponent<Animation> ();

		// Reapplying each frame covers newly added states. Zero freezes the animation and a
		// negative value plays it backwards.
		foreach (AnimationState state in anim) {
			state.speed = animationMultiplier;
		}
	}
}
