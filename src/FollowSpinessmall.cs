/*
 * Eases four transforms' world rotations toward four targets each LateUpdate. Each pair keeps its
 * own smoothed rotation, slerped toward the target's rotation by speed times the smoothed frame
 * time and then written out, so the follower trails its target without reading its own current
 * rotation.
 */
using UnityEngine;

public class FollowSpinessmall : MonoBehaviour {

	public Transform LookatObject;
	public Transform Target;

	public Transform LookatObject2;
	public Transform Target2;

	public Transform LookatObject3;
	public Transform Target3;

	public Transform LookatObject4;
	public Transform Target4;

	Quaternion lastRotation;
	Quaternion TargetRotation;

	Quaternion lastRotation2;
	Quaternion TargetRotation2;

	Quaternion lastRotation3;
	Quaternion TargetRotation3;

	Quaternion lastRotation4;
	Quaternion TargetRotation4;
	
	public float speed;
	
	void Start (){
	}
	
	void Update (){
	}
	
	void LateUpdate () {
		DoSmoothLookAtDirection ();
	}
	
	void DoSmoothLookAtDirection()
	{
		// All four pairs run unconditionally, so every reference must be assigned.
		TargetRotation = Target.rotation;
		lastRotation= Quaternion.Slerp(lastRotation, TargetRotation, speed * Time.smoothDeltaTime);
		LookatObject.rotation=lastRotation;	
		
		TargetRotation2 = Target2.rotation;
		lastRotation2= Quaternion.Slerp(lastRotation2, TargetRotation2, speed * Time.smoothDeltaTime);
		LookatObject2.rotation=lastRotation2;	

		TargetRotation3 = Target3.rotation;
		lastRotation3= Quaternion.Slerp(lastRotation3, TargetRotation3, speed * Time.smoothDeltaTime);
		LookatObject3.rotation=lastRotation3;	
		
		TargetRotation4 = Target4.rotation;
		lastRotation4= Quaternion.Slerp(lastRotation4, TargetRotation4, speed * Time.smoothDeltaTime);
		LookatObject4.rotation=lastRotation4;	
	}
}
