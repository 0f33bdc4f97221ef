/*
 * Each frame, eases one transform's world rotation toward another's with a slerp; it runs in both
 * Update and LateUpdate, so the step is applied twice per frame.
 */
using UnityEngine;

public class FollowSpine : MonoBehaviour {

	public Transform LookatObject;
	public Transform Target;
	Quaternion lastRotation;
	Quaternion TargetRotation;
	public float speed;
	
	void Start (){
	}

	void Update (){
		DoSmoothLookAtDirection ();
	}
	void LateUpdate () {
		DoSmoothLookAtDirection ();
	}

	void DoSmoothLookAtDirection()
	{

		if(LookatObject==null)
		{
			return;
		}
		
		
		if(Target==null)
		{
			return;
		}
		TargetRotation = Target.rotation;

		lastRotation= Quaternion.Slerp(lastRotation, TargetRotation, speed * Time.smoothDeltaTime);
		
		LookatObject.rotation=lastRotation;	
		
	}
}
