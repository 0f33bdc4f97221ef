/*
 * Eases six transforms' world rotations toward six targets at one shared speed each LateUpdate.
 * Each pair keeps its own smoothed rotation, which is slerped toward the target and written out;
 * with Y_only set, the local pitch and roll captured before the write are restored, so only local
 * yaw follows. All six pairs run every frame, so each reference has to be assigned.
 */
using UnityEngine;

public class FollowSpines : MonoBehaviour {
	public bool Y_only;
	public Transform LookatObject;
	public Transform Target;

	public Transform LookatObject2;
	public Transform Target2;

	public Transform LookatObject3;
	public Transform Target3;

	public Transform LookatObject4;
	public Transform Target4;

	public Transform LookatObject5;
	public Transform Target5;

	public Transform LookatObject6;
	public Transform Target6;

	Quaternion lastRotation;
	Quaternion TargetRotation;

	Quaternion lastRotation2;
	Quaternion TargetRotation2;

	Quaternion lastRotation3;
	Quaternion TargetRotation3;

	Quaternion lastRotation4;
	Quaternion TargetRotation4;

	Quaternion lastRotation5;
	Quaternion TargetRotation5;

	Quaternion lastRotation6;
	Quaternion TargetRotation6;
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
		// Pitch and roll are read before the rotation is overwritten so Y_only can put them back.
		Vector3 Rotation1 = LookatObject.localEulerAngles;
		TargetRotation = Target.rotation;
		// The stored rotation, not the object's current one, is the slerp start, so other scripts
		// rotating the object do not shift the smoothing; at speed 5 and 60 fps each frame closes
		// about 8 percent of the gap.
		lastRotation = Quaternion.Slerp(lastRotation, TargetRotation, speed * Time.smoothDeltaTime);
		LookatObject.rotation = lastRotation;	
		if(Y_only){
			// Local yaw comes from the just-slerped rotation, while X and Z return to their values
			// from before this frame.
			LookatObject.localEulerAngles = new Vector3(Rotation1.x,LookatObject.localEulerAngles.y,Rotation1.z);
		}
		
		// The same steps repeat for each remaining pair, each with its own stored rotation.
		Vector3 Rotation2 = LookatObject2.localEulerAngles;
		TargetRotation2 = Target2.rotation;
		lastRotation2 = Quaternion.Slerp(lastRotation2, TargetRotation2, speed * Time.smoothDeltaTime);
		LookatObject2.rotation = lastRotation2;	
		if(Y_only){
			LookatObject2.localEulerAngles = new Vector3(Rotation2.x,LookatObject2.localEulerAngles.y,Rotation2.z);
		}

		Vector3 Rotation3 = LookatObject3.localEulerAngles;
		TargetRotation3 = Target3.rotation;
		lastRotation3 = Quaternion.Slerp(lastRotation3, TargetRotation3, speed * Time.smoothDeltaTime);
		LookatObject3.rotation = lastRotation3;	
		if(Y_only){
			LookatObject3.localEulerAngles = new Vector3(Rotation3.x,LookatObject3.localEulerAngles.y,Rotation3.z);
		}
		
		Vector3 Rotation4 = LookatObject4.localEulerAngles;
		TargetRotation4 = Target4.rotation;
		lastRotation4 = Quaternion.Slerp(lastRotation4, TargetRotation4, speed * Time.smoothDeltaTime);
		LookatObject4.rotation = lastRotation4;	
		if(Y_only){
			LookatObject4.localEulerAngles = new Vector3(Rotation4.x,LookatObject4.localEulerAngles.y,Rotation4.z);
		}
		
		Vector3 Rotation5 = LookatObject5.localEulerAngles;
		TargetRotation5 = Target5.rotation;
		lastRotation5 = Quaternion.Slerp(lastRotation5, TargetRotation5, speed * Time.smoothDeltaTime);
		LookatObject5.rotation = lastRotation5;	
		if(Y_only){
			LookatObject5.localEulerAngles = new Vector3(Rotation5.x,LookatObject5.localEulerAngles.y,Rotation5.z);
		}

		Vector3 Rotation6 = LookatObject6.localEulerAngles;
		TargetRotation6 = Target6.rotation;
		lastRotation6 = Quaternion.Slerp(lastRotation6, TargetRotation6, speed * Time.smoothDeltaTime);
		LookatObject6.rotation = lastRotation6;	
		if(Y_only){
			LookatObject6.localEulerAngles = new Vector3(Rotation6.x,LookatObject6.localEulerAngles.y,Rotation6.z);
		}
	}
}
