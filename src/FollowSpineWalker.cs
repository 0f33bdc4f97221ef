/*
 * Sways a creature's tail and neck bones from the steering of a TargetFollower on the same object.
 * Each LateUpdate, the steer angle feeds two damped springs; the second spring's output twists the
 * first tail node and every neck node, while later tail nodes lag behind their parents' rotation
 * through a per-node slerp. Start caches the follower and seeds each tail node's lagged rotation
 * from its parent.
 */
using UnityEngine;

public class FollowSpineWalker : MonoBehaviour {

	public Transform[] tailNodes,
					   neckNodes;

	public float	   springTwistSpeed1 = 0.0004f,
					   springTwistSpeed2 = 0.0045f,
 	      			   springFriction1 = 0.95f, 
					   springFriction2 = 0.9f,
					   sweepAngleMultiplier = 100f,
					   ignoreDeltaSweepThreshold = 45f,
					   activationDelay = 1f,
					   tailNearFollowSpeed = 2.5f,
					   tailFarFollowSpeed = 0.75f,
 					   neckNearFollowSpeed = 0.75f,
					   neckFarFollowSpeed = 2f;
	
	public bool 	   keepTailOrientation = true;

	TargetFollower targetMover;					
	Quaternion[] tailPreviousRotations;
	float differenceAngle;
	// for speeds > 0. needs smaller time steps (framerates) in order to keep it stable.
	private float springLookatSpeed1 = 0.0f; // speed
	private float springLookatSpeed2 = 0.0f; // speed
	private float springDiff1 = 0.0f;      // difference in distance
	private float springDiff2 = 0.0f;      // difference in distance
	private float springResult1 = 0.0f;    // result you can apply somewhere
	private float springResult2 = 0.0f;    // result you can apply somewhere

	void Start() {
		targetMover = GetComponent<TargetFollower>();
		tailPreviousRotations = new Quaternion[tailNodes.Length];
		for (int i = 0; i < tailNodes.Length; ++i)
			tailPreviousRotations[i] = tailNodes[i].parent.rotation;
	
	}
	
	void LateUpdate () {
		DoSmoothLookAtDirection();
	}

	void DoSmoothLookAtDirection() {
		if (tailPreviousRotations.Length > 0) {
			// Example: steer 0.5 with multiplier 100 at 60 fps gives 0.5 * 50 / 60, about 0.42
			// degrees; a frame above ignoreDeltaSweepThreshold leaves every bone untouched, the
			// neck included.
			float differenceAngle = targetMover.SteerAngle * (sweepAngleMultiplier / 2f) * Time.deltaTime;
			if (Mathf.Abs(differenceAngle) > ignoreDeltaSweepThreshold)
				return;
			// Each spring accelerates toward the sweep in proportion to its stiffness and then
			// loses speed to friction; only springResult2 drives bones.
			springDiff1 = springTwistSpeed1 * (differenceAngle - springResult1);
			springLookatSpeed1 += springDiff1;
			springLookatSpeed1 *= springFriction1;
			springResult1 += springLookatSpeed1;
			
			springDiff2 = springTwistSpeed2 * (differenceAngle - springResult2);
			springLookatSpeed2 += springDiff2;
			springLookatSpeed2 *= springFriction2;
			springResult2 += springLookatSpeed2;

			// The first tail node keeps its own pitch and roll but takes its parent's yaw, offset
			// by the spring output.
			tailNodes[0].eulerAngles = new Vector3(
				tailNodes[0].eulerAngles.x,
				tailNodes[0].parent.eulerAngles.y - springResult2,
				tailNodes[0].eulerAngles.z);

			if (tailPreviousRotations.Length > 1) {
				for (int i = 1; i < tailPreviousRotations.Length; ++i) {
					AnimateTailNode(i);
				}
			}
		}

		int k = neckNodes.Length;
		while (--k > -1) {
			AnimateNeckNode(k);
		}

	}

	/// <summary>
	/// Adds the spring output to a neck node's yaw, scaled from neckNearFollowSpeed at index 0 to
	/// neckFarFollowSpeed at the last node.
	/// </summary>
	void AnimateNeckNode(int idx) {
		// t runs from 0 at the first node to 1 at the last; a single node counts as the first.
		float t = neckNodes.Length > 1 ? (float)idx / (float)(neckNodes.Length-1) : 0f;
		Vector3 euler = neckNodes[idx].eulerAngles;
		neckNodes[idx].eulerAngles = new Vector3(
			euler.x,
			euler.y + springResult2 * Mathf.Lerp(neckNearFollowSpeed, neckFarFollowSpeed, t),
			euler.z
			);
	}

	void AnimateTailNode(int idx) {
		// Only reached with at least two tail nodes, so the divisor is nonzero; with five nodes,
		// node 2 gets t = 0.5 and a follow rate of 1.625.
		float t = (float)idx / (float)(tailNodes.Length-1);
		tailPreviousRotations[idx] = Quaternion.Slerp(
			tailPreviousRotations[idx], 
			tailNodes[idx].parent.rotation, 
			Mathf.Lerp(tailNearFollowSpeed, tailFarFollowSpeed, t) * Time.deltaTime
			);

		Vector3 euler = tailNodes[idx].eulerAngles;
		if (keepTailOrientation) {
			tailNodes[idx].eulerAngles = new Vector3(
				euler.x,
				tailPreviousRotations[idx].eulerAngles.y,
				euler.z
				);
		}
	}
}
