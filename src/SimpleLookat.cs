/*
 * Turns LookingObj each Update toward targetObj, applying an extra Euler offset in the look
 * rotation's local frame and easing there by turnspeed times frame time.
 */
using UnityEngine;

public class SimpleLookat : MonoBehaviour {
	public GameObject LookingObj;
	public GameObject targetObj;
	
	public float turnspeed = 5;
	Vector3 TargetingPos;
	float distance;
	public Vector3 offset;

	void Update () {
		TargetingPos = targetObj.transform.position;

		Quaternion TargetRot = Quaternion.LookRotation(TargetingPos - LookingObj.transform.position);
		TargetRot *= Quaternion.Euler(offset);
		LookingObj.transform.rotation = Quaternion.Slerp(LookingObj.transform.rotation,TargetRot,  turnspeed* Time.deltaTime);
	}
}
