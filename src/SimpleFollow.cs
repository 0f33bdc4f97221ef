/*
 * Moves this object along movementRef's right axis at a fixed speed and turns it toward targetObj
 * each Update. When any of the four watched objects is within DistanceRange, it aims at targetObj
 * plus AvoidanceOffset instead; with Y_only, height and local pitch and roll are held.
 */
using UnityEngine;

public class SimpleFollow : MonoBehaviour {
	public bool Y_only;
	public GameObject targetObj;
	
	public GameObject movementRef;
	public float turnspeed = 5;
	public float speed=5;
	Vector3 Oldpos;

	public GameObject AvoiderA;
	public GameObject AvoiderB;
	public GameObject AvoiderC;
	public GameObject PlayerCenter;
	Vector3 TargetingPos;
	float distance;
	public Vector3 AvoidanceOffset;
	public float DistanceRange;


	void Update () {
		TargetingPos = targetObj.transform.position;
		
		// Every check sets the same offset aim, so their order and how many of them hit do not
		// matter.
		distance = Vector3.Distance(AvoiderA.transform.position, transform.position);
		if(distance < DistanceRange)
		{
			TargetingPos = targetObj.transform.position + AvoidanceOffset;
		}
		distance = Vector3.Distance(AvoiderB.transform.position, transform.position);
		if(distance < DistanceRange)
		{
			TargetingPos = targetObj.transform.position + AvoidanceOffset;
		}	
		distance = Vector3.Distance(PlayerCenter.transform.position, transform.position);
		if(distance < DistanceRange)
		{
			TargetingPos = targetObj.transform.position + AvoidanceOffset;
		}
		distance = Vector3.Distance(AvoiderC.transform.position, transform.position);
		if(distance < DistanceRange)
		{
			TargetingPos = targetObj.transform.position + AvoidanceOffset;
		}
		Oldpos = transform.position;
		transform.Translate(movementRef.transform.right* speed * Time.deltaTime, Space.World);
		Vector3 OldRotation = transform.localEulerAngles;
		
		Quaternion TargetRot = Quaternion.LookRotation(TargetingPos - transform.position);
		// At turnspeed 5 and 60 fps, each frame closes about 8 percent of the remaining angle.
		transform.rotation = Quaternion.Slerp(transform.rotation,TargetRot, turnspeed * Time.deltaTime);
		if(Y_only){
			transform.position = new Vector3(transform.position.x,Oldpos.y,transform.position.z);
			transform.localEulerAngles = new Vector3(OldRotation.x,transform.localEulerAngles.y,OldRotation.z);
		}
	}
}
