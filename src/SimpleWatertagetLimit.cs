/*
 * Places this object at Offset in targetGO's local space each Update, blending its height toward
 * follower's and clamping it to height and optional X and Z limits. Start fills an empty target
 * with the object named EyeOffsetZ or, failing that, the main camera.
 */
using UnityEngine;

public class SimpleWatertagetLimit : MonoBehaviour {

	public Transform targetGO;
	public Transform follower;
	Vector3 NewPos;
	Vector3 mytransform;
	public Vector3 Offset;
	
	[SerializeField] bool LimitZAxis;
	[SerializeField] private float ZLimit = -50.0f;
	[SerializeField] private float ZLimitMax = 50.0f;

	[SerializeField] bool LimitXAxis;
	[SerializeField] private float xLimit = -50.0f;
	[SerializeField] private float xLimitMax = 50.0f;
	public float distance;
	Vector3 flattargetPos;
	Vector3 flatMyPos;
	public float heightLimit = 15;
	public float bottomLimit = -5;

	void Start () {
		if(targetGO == null)
		{
			GameObject EyeObj= GameObject.Find("EyeOffsetZ");
			if(EyeObj != null){
				targetGO = EyeObj.transform;
			}
		}
		if(targetGO == null)
		{
			targetGO = Camera.main.transform;
		}
		
		
	}
	
	// Update is called once per frame
	void Update () {
		NewPos = targetGO.TransformPoint(Offset);

		flattargetPos = new Vector3(follower.position.x, 0, follower.position.z);
		flatMyPos = new Vector3(NewPos.x, 0, NewPos.z);
		
		// Flat distance is clamped to 10..20, giving a blend of 0 to 1: at 10 or closer the height
		// equals follower's, at 15 it is halfway, and at 20 or beyond it is the offset point's own
		// height.
		distance = 0.1f *  Mathf.Clamp(Vector3.Distance(flattargetPos, flatMyPos), 10, 20) - 1;
		NewPos.y = Mathf.Lerp(follower.position.y,NewPos.y, distance);
		if(NewPos.y > heightLimit){
			NewPos.y = heightLimit;
		}
		else if(NewPos.y < bottomLimit){
			NewPos.y = bottomLimit;
		}
		
		if(LimitZAxis){
			if(NewPos.z < ZLimit){
				NewPos.z = ZLimit;
			}
			if(NewPos.z > ZLimitMax){
				NewPos.z = ZLimitMax;
			}
		}
		if(LimitXAxis){
			if(NewPos.x < xLimit){
				NewPos.x = xLimit;
			}
			if(NewPos.x > xLimitMax){
				NewPos.x = xLimitMax;
			}
		}
		transform.position = NewPos;

	}
}
