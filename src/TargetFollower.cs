/*
 * Steers a creature toward TargetProvider.Position, or toward a fallback point along its body axis
 * when a ray to its left hits the environment. Each Update, a SmoothQuaternion eases a yaw-only
 * heading toward the target. The transform is then rotated around a pivot shifted sideways from
 * movementReference by an eased sway, and moved forward at a speed that falls toward
 * movementSpeedMaxCorner as the turn rate nears steerMaxSpeed. LateUpdate bends the listed spine
 * bones by the eased turn rate, weighted by segment length, and moves the pelvis so
 * movementReference keeps its pre-bend position. Start builds the smoother and the weights, and
 * spine bending stays off when that setup returns early.
 */
using UnityEngine;

public class TargetFollower : MonoBehaviour 
{
	/// <summary>
	/// This is the reach of the left-side collision ray in world units.
	/// </summary>
	public const int MAX_DISTANCE = 10;
	
	[SerializeField]
	private TargetProvider targetProvider;
	[SerializeField]
	private GameObject movementReference;
	[SerializeField]
	private Vector3 movementAxis;
	[SerializeField]
	private Vector3 rotationAxis;
	
	public float SteerAngle { get; private set; }
	public Quaternion MovementRotation { get; private set; }
	
	[SerializeField]
	private LayerMask enviromentLayer;
	
	private SmoothQuaternion smoothRotation;
	
	[SerializeField]
	[Range(0, 180)]
	[Tooltip("Rotation acceleration-speed, expressed in degrees per second")]
	private float steerAcceleration = 25f;

	[SerializeField]
	[Tooltip("Rotation maximum-speed, expressed in degrees per second")]
	[Range(0, 180)]
	private float steerMaxSpeed = 50f;

	[SerializeField]
	[Range(0,5)]
	[Tooltip("Speed (duration = 1/speed) it takes to roughly get to a full stop")]
	private float steerDeaccelerationSpeed = 1f;

	[SerializeField]
	[Range(0, 10)]
	[Tooltip("Its constant forward velocity")]
	private float movementSpeedForward = 2f;

	[SerializeField]
	[Tooltip("Its forward velocity when turning around")]
	[Range(0, 10)]
	private float movementSpeedMaxCorner = 1.5f;

	[SerializeField]
	[Tooltip("This value controlls the rotation-pivot offset. Best value is roughly half the boundingbox width.")]
	private float centerOfMassSway = 1f;
	/// <summary>
	/// Normalized turn rate, which blends the forward speed toward the cornering speed.
	/// </summary>
	private float steerAnglePercentage;
	
	[SerializeField]
	[Range(0, 5)]
	private float spinesBendPercentage = 1.5f;
	[Tooltip("Add all spine bones, start at the Pelvis!")]
	[SerializeField]
	private Transform[] spines;
	private float centerOfMassSwayEased;
	
	private bool spineBendInitialzed;
	private float[] spineBendWeights;
	private float spineBendAngleEased;
	[SerializeField]
	private float spineAndWeightEaseSpeed = 1f;
	
	void Start()
	{
		// The smoother's settings are copied again every frame in CalculateNewDirection, so
		// inspector edits take effect while playing.
		smoothRotation = new SmoothQuaternion(transform.rotation, steerAcceleration, steerMaxSpeed, steerDeaccelerationSpeed);
		MovementRotation = transform.rotation;
		
		InitializeSpineBendWeights();
	}

	void Update()
	{
		CalculateNewDirection();
	}

	void LateUpdate()
	{
		CalculateSpineBending();
	}
	
	private void CalculateNewDirection()
	{
		var deltatime = Time.deltaTime;
		var targetPosition = GetTargetPosition();
		var movementRef = movementReference.transform;
		Debug.DrawLine(movementRef.position, targetPosition, Color.white);
		
		smoothRotation.accelerationSpeed = steerAcceleration;
		smoothRotation.maxSpeed = steerMaxSpeed;
		smoothRotation.deaccelerateSpeed = steerDeaccelerationSpeed;

		var targetDiff = targetPosition - transform.position;

		// Flattening makes the heading yaw only.
		targetDiff.y = 0;

		var newRotation = smoothRotation.MoveToTarget(Quaternion.LookRotation(targetDiff, Vector3.up), deltatime);
		Debug.DrawRay(transform.position, newRotation * Vector3.forward * 10, Color.magenta, 0, false);
		
		Debug.DrawRay(transform.position, newRotation * Vector3.up * 10, Color.magenta, 0, false);
		
		var rotatePoint = movementRef.position;
		var displaceRotationPointHorizontal = new Vector3(rotatePoint.x, transform.position.y, rotatePoint.z);
		
		var offsetRotationAngle = Quaternion.Angle(transform.rotation, newRotation);
		
		// Y Axis does rotate the whole transform
		var steerVelocity = offsetRotationAngle / deltatime;
		
		// Frames whose required turn rate exceeds steerMaxSpeed leave rotation, SteerAngle and
		// MovementRotation untouched, and only forward movement is applied. Quaternion.Angle reads
		// a frame's small angle only to about a tenth of a percent, so a turn at exactly
		// steerMaxSpeed, as the smoothed rotation gives once up to speed, is let through by 1%.
		if (steerVelocity > steerMaxSpeed * 1.01f) 
		{
			// ignore calculation and keep the current rotation
		} 
		else 
		{
			if(steerVelocity != 0)
			{
				// Example: 25 degrees per second against a maximum of 50 gives 0.5, so the pivot
				// sways by half of centerOfMassSway.
				var steerAngleTemp = Mathf.Clamp(steerVelocity / steerMaxSpeed, 0f, steerMaxSpeed);
				var displaceRotationPointVertical = Mathf.Clamp01(steerAngleTemp) * centerOfMassSway;
				
				//counterclockwise
				if (Vector3.Dot(transform.right, newRotation * Vector3.forward) < 0) 
				{
					offsetRotationAngle = -offsetRotationAngle;
					steerVelocity = -steerVelocity;
				}
				else 
					displaceRotationPointVertical = -displaceRotationPointVertical;

				centerOfMassSwayEased = Mathf.Lerp(centerOfMassSwayEased, displaceRotationPointVertical,deltatime*spineAndWeightEaseSpeed);
				displaceRotationPointHorizontal += newRotation * (Vector3.right * centerOfMassSwayEased);

				// Rotating around the shifted pivot, rather than the origin, swings the body as
				// well as turning it.
				transform.RotateAround (displaceRotationPointHorizontal, newRotation * Vector3.up, offsetRotationAngle);

				steerAnglePercentage = steerAngleTemp;
			}
			else
				steerAnglePercentage = 0f;

			// Signed in degrees per second and negative for left turns. The spine bending reads
			// this value.
			SteerAngle = steerVelocity;
			MovementRotation = newRotation;
		}
		
		// On rejected frames, MovementRotation and steerAnglePercentage keep their last accepted
		// values, so movement continues along the old heading.
		transform.Translate(MovementRotation * Vector3.forward * Mathf.Lerp(movementSpeedForward, movementSpeedMaxCorner, steerAnglePercentage) * deltatime, Space.World);
	}

	private Vector3 GetTargetPosition()
	{
		if(HasCollision())
			return FindAlternativeTarget();

		var movementRef = movementReference.transform;
		Debug.DrawLine(movementRef.position, movementRef.position + movementRef.rotation * Vector3.left * MAX_DISTANCE, Color.green);
		return targetProvider.Position;
	}
	
	private bool HasCollision()
	{
		RaycastHit hit;
		// The ray has no length limit and stops at the nearest collider on any layer. It counts
		// only if that collider is on enviromentLayer and closer than MAX_DISTANCE.
		var leftRay = new Ray(movementReference.transform.position, movementReference.transform.rotation * Vector3.left * MAX_DISTANCE);
		if(Physics.Raycast(leftRay, out hit))
		{
			// Converts the hit's layer index to its mask bit to test membership in
			// enviromentLayer.
			int hitObjectMask = 1 << hit.transform.gameObject.layer;
			if ((enviromentLayer.value & hitObjectMask) == hitObjectMask && hit.distance < MAX_DISTANCE) 
			{
				return true;
			}
		}
		return false;
	}
	
	private Vector3 FindAlternativeTarget()
	{
		var hitBehind = FireRaycastFromDino(Vector3.back);
		var hitFront = FireRaycastFromDino(Vector3.forward);
		Debug.DrawLine(movementReference.transform.position, hitBehind.point, Color.red);
		Debug.DrawLine(movementReference.transform.position, hitFront.point, Color.red);
		// The farther of the front and back hit points is returned.
		if(hitBehind.distance < hitFront.distance)
			return hitFront.point;
		return hitBehind.point;
	}
	
	private RaycastHit FireRaycastFromDino(Vector3 direction)
	{
		var defaultDistance = 99999;
		RaycastHit hit;
		var ray = new Ray(movementReference.transform.position, movementReference.transform.rotation * direction * defaultDistance);
		if(Physics.Raycast(ray, out hit))
		{
			int hitObjectMask = 1 << hit.transform.gameObject.layer;
			if ((enviromentLayer.value & hitObjectMask) == hitObjectMask && hit.distance < defaultDistance) 
			{
				return hit;
			}
		}
		return hit;
	}
	
	/// PREPARE SPINE ANIMATION
	
	private void InitializeSpineBendWeights()
	{
		//No spine Animation requested, return
		if(movementReference == null || spines == null || spines.Length < 2)
			return;
		
		// movementReference must be one of the spine bones, because its slot is skipped and its
		// position anchors the pelvis correction.
		if(System.Array.IndexOf(spines, movementReference.transform) == -1)
		{
			Debug.LogError("TargetFollower error: Movement Reference should be part of the spine-chain @" + name, gameObject);
			return;
		}
		// There is one weight per bone except the last, each equal to its segment length. Lengths
		// 1, 2 and 1 become 0.25, 0.5 and 0.25, and movementReference's slot stays 0.
		var spinesLenWithoutHips = spines.Length - 1;
		spineBendWeights = new float[spinesLenWithoutHips];
		
		var movementTrans = movementReference.transform;
		
		var moveTransPos = movementTrans.position;
		var moveRefForwardAxis = Vector3.forward;
		
		var nextBonePos = Vector3.zero;
		var spineDist = 0f;
		for (int i = 0; i < spinesLenWithoutHips; i++) 
		{
			if(spines[i] == movementTrans)
				continue;
				
			nextBonePos 		= spines[i+1].position;
			var distToBone 		= (nextBonePos- spines[i].position).magnitude;
			
			spineDist += distToBone;
			spineBendWeights[i] 	= distToBone;
		}
		
		for (int i = 0; i < spinesLenWithoutHips; i++) 
		{
			// Dividing by the total makes the counted weights sum to 1, so the whole bend is
			// shared out along the chain.
			spineBendWeights[i] /= spineDist;
		}
		
		spineBendInitialzed = true;
	}
	
	/// SPINE ANIMATION
	private void CalculateSpineBending()
	{
		if(!spineBendInitialzed || spines == null || spines.Length < 2)
			return;
		
		var movementTrans = movementReference.transform;

		// Captured before bending so the pelvis can be shifted back by however far the bend moved
		// movementReference.
		var moveTransPos = movementTrans.position;
		
		// Eases toward the negated turn rate, so the spine bends against the direction of the
		// turn.
		spineBendAngleEased = Mathf.Lerp(spineBendAngleEased, -SteerAngle, Time.deltaTime * spineAndWeightEaseSpeed);
		
		var spinesLenWithoutHips = spines.Length - 1;
		
		for (int i = 0; i < spinesLenWithoutHips; i++) 
		{
			if(spines[i] == movementTrans)
				continue;
			
			var nextBonePos 		= spines[i+1].position;
			// Each bone gets its share of the bend. An eased value of −40, a weight of 0.25 and a
			// percentage of 1.5 give −15 degrees of yaw.
			spines[i].localRotation *= Quaternion.Euler(0, spineBendAngleEased * spineBendWeights[i] * spinesBendPercentage, 0);
		}
		
		var newHipsPosition = spines[0].position - (movementTrans.position - moveTransPos);
		spines[0].position = newHipsPosition;
	}
	
	
	
}
