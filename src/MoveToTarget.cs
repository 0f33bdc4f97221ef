/*
 * Drives an Animator-based walker toward a target point each frame. LateUpdate takes a smoothed
 * position and heading from MotionHistory, then gets the point to head for from the active
 * IPathTargetProvider or from a trigger-set override direction. It eases steering and speed values
 * toward that point and writes them to the Animator's parameters and playback speed. While moving,
 * it nudges the body away from obstacles found by two forward sphere casts. When the body is
 * blocked too long or faces well away from the target, a coroutine walks it backwards for a while.
 * Start must run before the first update, since it caches the transform, history and animator that
 * LateUpdate reads.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class MoveToTarget : MonoBehaviour 
{
	public enum TargetState
	{
		idle,
		moveToTarget,
		moveToTargetReverse
	}
	/// <summary>
	/// Written only by UpdateSpeed, so it reflects the most recent frame's decision.
	/// </summary>
	public TargetState state { get; private set;}
	
	public PathTargetProviderType startupNavigationType;
	
	/// <summary>
	/// Reports unknown while no provider has been found.
	/// </summary>
	public PathTargetProviderType ProviderType { get { return TargetProvider != null ? TargetProvider.Type : PathTargetProviderType.unknown; } }

	public IPathTargetProvider TargetProvider { get; private set;}

	
	public float animationSpeed 			= 1.0f;
	/// <summary>
	/// Length in seconds of the window that MotionHistory averages over.
	/// </summary>
	public float historyTimeSpan			= 0.5f;
	public bool forwardVelocityBased		= false;
	public bool forcePitchOnPath 			= true;
	
	public string animatorSpeedParam		= "Speed";
	public string animatorDirectionParam	= "Direction";
	
	public float idleRadius = 1f;
	
	/// <summary>
	/// The durations below are the seconds an eased value needs to change by one unit, since each
	/// frame moves it by deltaTime / duration. An accelerationDuration of 0.6 takes speed from 0 to
	/// 1 in 0.6 seconds.
	/// </summary>
	public float steerDuration 				= 0.5f;
	public float steerMagnitude 			= 5f;
	public float steerDeadzone				= 0.1f;
	public float accelerationDuration 		= 0.6f;
	public float deaccalerationDuration 	= 0.4f;
	
	public float rotationCorrectionY 		= 0f;
	
	/// <summary>
	/// Int32.MaxValue sets every bit except the top one, so all layers but layer 31 are checked.
	/// </summary>
	public LayerMask hitDetectMask 			= System.Int32.MaxValue;
	public float hitDetectDistance 			= 10f;
	public float hitDetectWidth 			= 6f;
	public float hitDetectYOffset 			= 2;
	public bool hitDetectForceXZOnly		= true;
	public float hitDetectEaseSpeed			= 2.5f;
	public float walkbackCollisionDurationThreshold	= 0.25f;
	public float walkbackTargetAngleTheshold 		= 45f;
	public float walkbackDuration 			= 1f;
	public float walkbackAnimSpeed 			= 2f;
	
	private Animator animator;
	private Transform myTransform;
	private MotionHistory history;
	
	private float currentMotionSpeed;
	private float currentMotionDirection;
	private float currentAnimationSpeed;
	private Vector3 currentPosition;
	private Vector3 currentForward;
	private Vector3 currentTargetPoint;
	
	/// <summary>
	/// Set and cleared through EnableDirectionOveride and DisableDirectionOveride. While it is set,
	/// the provider is bypassed and forward collision detection is skipped.
	/// </summary>
	private bool directionOverride = false;
	private Vector3 directionOverrideDir;
	
	/// <summary>
	/// Seconds of consecutive frames in which a forward sphere cast hit something.
	/// </summary>
	private float hitDetectTime;
	/// <summary>
	/// True while ForceWalkBackwardsRoutine runs. It forces reverse speed and zero steering, and it
	/// suspends collision detection and pitch targeting.
	/// </summary>
	private bool lockWalkingBack;
	
	void Start ()
	{
		myTransform = transform;
		history = new MotionHistory(historyTimeSpan);
		// Seeded with one sample so that the first averages have data.
		history.Add(myTransform.position, myTransform.forward);
		animator = gameObject.GetComponent<Animator>();
		currentAnimationSpeed = 1;
		
		SetTargetProvider (startupNavigationType);
	}
	
	/// <summary>
	/// Picks the first component on this object or its active children whose Type matches. If none
	/// matches, the previous TargetProvider is kept and returned.
	/// </summary>
	public IPathTargetProvider SetTargetProvider (PathTargetProviderType type)
	{
		var providers = GetComponentsInChildren<MonoBehaviour>();

		foreach( var provider in providers)
		{
			if(provider is IPathTargetProvider && (provider as IPathTargetProvider).Type == type)
			{
				TargetProvider = provider as IPathTargetProvider;
				break;
			}
		}

		return TargetProvider;
	}
	
	internal void EnableDirectionOveride(Vector3 direction)
	{
		directionOverride 	= true;
		// Y is dropped so the override only steers horizontally. A purely vertical input therefore
		// normalizes to a zero vector.
		direction.y 		= 0f;
		directionOverrideDir= direction.normalized;
	}
	
	internal void DisableDirectionOveride()
	{
		directionOverride 	= false;
	}

	void LateUpdate ()
	{
		UpdateMoveToTarget();
		
		// The state comes from this frame's UpdateSpeed, so the extra corrections stop as soon as
		// the walker goes idle.
		if(state != TargetState.idle)
		{
			if(!directionOverride && !lockWalkingBack)
				ForwardCollisionDetection();

			if(forcePitchOnPath)
				CorrectOrientionPitch();
		}
	}
	
	private void UpdateMoveToTarget ()
	{
		if(myTransform == null || animator == null)
			return;
		
		history.Add(myTransform.position, myTransform.forward);
		history.GetAverageMotion(out currentPosition, out currentForward, forwardVelocityBased);
		
		var currentVelocity = history.GetAverageVelocity().magnitude;

		// The override target lies one unit ahead along the override direction. The provider
		// receives currentMotionSpeed times currentAnimationSpeed as its speed argument, which
		// scales how far ahead it looks.
		if(directionOverride)
			currentTargetPoint = myTransform.position + directionOverrideDir;
		else
			currentTargetPoint = TargetProvider.GetMoveToPosition(currentPosition, currentForward, currentMotionSpeed * currentAnimationSpeed, currentVelocity);

		// Direction is updated before speed. Both read the target point set just above.
		UpdateDirection();
		UpdateSpeed();
		
		animator.speed = currentAnimationSpeed;
		// History playback speed is kept in step with the animator.
		history.speed = currentAnimationSpeed;
		animator.SetFloat(animatorSpeedParam, currentMotionSpeed);
		animator.SetFloat(animatorDirectionParam, currentMotionDirection);
	}

	/// <summary>
	/// Corrects the orientation of the transform to target, which only needed in path mode and can be deactivated if path is flat.
	/// </summary>

	private void CorrectOrientionPitch()
	{
		var angle = 0f;
		
		if(!lockWalkingBack)
		{
			// Target and current directions are each rotated by their own negative yaw, which
			// leaves only their pitch in the YZ plane so the two can be compared.
			var targetDir 			= (currentTargetPoint - myTransform.position).normalized;
			var targetRot 			= Quaternion.LookRotation(targetDir);
			var targetDirLocal 		= Quaternion.Euler(0, -targetRot.eulerAngles.y, 0)* targetDir;
			var currentDirLocal 	= Quaternion.Euler(0, -myTransform.eulerAngles.y,0) * myTransform.forward;
			
			Debug.DrawRay(myTransform.position, targetDirLocal * 10f, Color.white);
			Debug.DrawRay(myTransform.position, currentDirLocal * 10f, Color.gray);
			
			angle = Vector3.Angle(targetDirLocal, currentDirLocal);
			
			// The cross-product test gives the angle a sign, telling whether the target lies above
			// or below the current heading.
			if(Vector3.Dot(Vector3.Cross(currentDirLocal, Vector3.right), targetDirLocal) > 0)
				angle = -angle;
		}
		
		// LookRotation with world up removes roll, and the extra X rotation adds the pitch
		// difference. The pitch therefore matches the target's in one step rather than easing.
		// During a walk-back the angle stays 0, so only roll is removed.
		myTransform.localRotation = Quaternion.LookRotation(myTransform.forward,Vector3.up) * Quaternion.Euler(angle, 0, 0);
	}

	/// <summary>
	/// Casts two spheres and if smth is hit applies a smoothed approach to avoid colliding with smth.
	/// </summary>

	private void ForwardCollisionDetection()
	{
		var right 			= myTransform.right;
		var forward 		= currentForward;
		if(hitDetectForceXZOnly)
		{
			forward 		= new Vector3(forward.x, 0f, forward.z).normalized;
		}
		// The two spheres each have radius width/4 and sit width/4 to either side, so together
		// they span the full width. With a width of 6, the radius is 1.5, the offsets are ±1.5,
		// and the pair covers 3 units each way.
		var radius 			= hitDetectWidth/2f;
		var subRadius 		= hitDetectWidth/4f;
		var hitDetectCenter	= myTransform.position + new Vector3(0, hitDetectYOffset, 0);
				
		RaycastHit hitLeft;
		RaycastHit hitRight;
		var collidedLeft = Physics.SphereCast(hitDetectCenter + right * subRadius, subRadius, forward, out hitLeft, hitDetectDistance, hitDetectMask);
		var collidedRight = Physics.SphereCast(hitDetectCenter + -right * subRadius, subRadius, forward, out hitRight, hitDetectDistance, hitDetectMask);
		
		if (collidedLeft || collidedRight) 
		{
			hitDetectTime += Time.deltaTime;
			// A walk-back starts after sustained contact or when the target is more than the
			// threshold angle off forward. The coroutine runs synchronously up to its first yield,
			// so lockWalkingBack is already set on return.
			if(hitDetectTime > walkbackCollisionDurationThreshold || Vector3.Angle(forward, currentTargetPoint - myTransform.position) > walkbackTargetAngleTheshold)
			{
				StartCoroutine(ForceWalkBackwardsRoutine());
				return;
			}
			
			var hitDist = -1f;
			var normal = forward;
			if(collidedLeft && collidedRight)
			{
				// The push depth is how far into the cast range the nearer hit lies: a hit at 7 of
				// 10 units gives 3. When both sides hit, the push goes straight back along
				// forward.
				hitDist =  hitDetectDistance - Mathf.Min(hitLeft.distance, hitRight.distance);
			}
			else if(collidedLeft)
			{
				hitDist = hitDetectDistance - hitLeft.distance;
				normal = (hitLeft.point - hitDetectCenter).normalized;
			}
			else if(collidedRight)
			{
				hitDist = hitDetectDistance - hitRight.distance;
				normal = (hitRight.point - hitDetectCenter).normalized;
			}
			// Each frame moves only a fraction of the push. With an ease speed of 2.5 and a 0.02 s
			// frame, that is 5 percent.
			myTransform.position = Vector3.Lerp(myTransform.position, myTransform.position - normal * hitDist, Time.deltaTime * hitDetectEaseSpeed);
		}
		else
			hitDetectTime = 0f;
	}
	
	/// <summary>
	/// Walks backwards for up to walkbackDuration seconds, stopping early if a single full-width
	/// sphere cast behind the body hits something.
	/// </summary>
	private IEnumerator ForceWalkBackwardsRoutine()
	{
		lockWalkingBack = true;
		var time = 0f;
		while(time < walkbackDuration)
		{
			var forward = currentForward;
			if(hitDetectForceXZOnly)
			{
				forward 		= new Vector3(forward.x, 0f, forward.z).normalized;
			}
			var hitDetectCenter	= myTransform.position + new Vector3(0, hitDetectYOffset, 0);
			Debug.DrawRay(hitDetectCenter, -forward*hitDetectDistance, Color.magenta);
			RaycastHit hitInfo;
			if(Physics.SphereCast(hitDetectCenter, hitDetectWidth/2f, -forward, out hitInfo, hitDetectDistance, hitDetectMask))
				break;
			time += Time.deltaTime;
			yield return null;
		}
		lockWalkingBack = false;
	}

	private void UpdateDirection ()
	{
		
		var targetSteerDirection = currentMotionDirection;

		if(lockWalkingBack)
		{
			targetSteerDirection = 0;
		}
		else
		{
			var distVector		= currentTargetPoint - currentPosition;
			var targetPointDir	= distVector.normalized;
			// Forward is yawed by rotationCorrectionY degrees before it is compared with the
			// target direction.
			var forward 		= Quaternion.Euler(0, rotationCorrectionY, 0) * currentForward;
			
			var headingCorrectionDot = Vector3.Dot(forward, targetPointDir);
			// When the target is behind, steering goes to ±1 on the side the walker is already
			// turning toward.
			if(headingCorrectionDot < 0f)
			{
				if(currentMotionDirection > 0f)
					targetSteerDirection = 1f;
				else
					targetSteerDirection = -1f;
				
			}
			else
			{
				steerDeadzone = Mathf.Clamp01(steerDeadzone);
				// Example with a deadzone of 0.1 and a dot of 0.55: (0.55 − 0.1) / 0.9 = 0.5, so
				// steering becomes (1 − 0.5) × steerMagnitude = 2.5. A dot of 1 gives 0, and a dot
				// of 0.1 or below gives the full magnitude.
				headingCorrectionDot = Mathf.Clamp01(headingCorrectionDot - steerDeadzone) / (1f - steerDeadzone);
				var correctionClockwise = Vector3.Dot(forward, Vector3.Cross(targetPointDir, Vector3.up)) < 0f;
				var steerTemp = (1f - Mathf.Clamp01(headingCorrectionDot)) * steerMagnitude;
				targetSteerDirection = correctionClockwise ? -steerTemp : steerTemp;
			}
		}
		//ease toward new value
		if(targetSteerDirection != currentMotionDirection)
		{
			
			// The steering value moves toward its target at 1/steerDuration units per second
			// without overshooting. A steerDuration of 0.5 gives 2 units per second.
			if(targetSteerDirection < currentMotionDirection)
				currentMotionDirection = Mathf.Max(targetSteerDirection,currentMotionDirection - Time.deltaTime / steerDuration);
			else
				currentMotionDirection = Mathf.Min(targetSteerDirection,currentMotionDirection + Time.deltaTime / steerDuration);
		}
	}

	private void UpdateSpeed()
	{
		var targetSpeed = 0f;
		var targetAnimSpeed = 0f;
		
		var distVector 		= currentTargetPoint - myTransform.position;
		// An active override always counts as having a way to go, even inside idleRadius.
		var wayToGo 		= directionOverride || (distVector).sqrMagnitude >= idleRadius * idleRadius;

		// The && binds tighter than ||, so a null provider simply skips the end-of-state check.
		if(!wayToGo || TargetProvider != null && TargetProvider.CheckEndOfState())
		{
			state = TargetState.idle;
			targetSpeed = 0;
			targetAnimSpeed = 1;
		}
		else if(lockWalkingBack)
		{
			state = TargetState.moveToTargetReverse;
			targetSpeed = -1;
			// The faster walk-back animation applies only after motion speed has actually crossed
			// below zero.
			if(currentMotionSpeed < 0)
				targetAnimSpeed = walkbackAnimSpeed;
			else
				targetAnimSpeed = animationSpeed;
		}
		else
		{
			state = TargetState.moveToTarget;
			targetSpeed 		= 1;
			targetAnimSpeed 	= animationSpeed;
		}

		// Speed and animation speed ease at the same rates: up by 1/accelerationDuration and down
		// by 1/deaccalerationDuration per second.
		if (targetSpeed < currentMotionSpeed)
			currentMotionSpeed = Mathf.Max(targetSpeed, currentMotionSpeed - Time.deltaTime / deaccalerationDuration);
		else
			currentMotionSpeed = Mathf.Min(targetSpeed, currentMotionSpeed + Time.deltaTime / accelerationDuration);
		
		if (targetAnimSpeed < currentAnimationSpeed)
			currentAnimationSpeed = Mathf.Max(targetAnimSpeed, currentAnimationSpeed - Time.deltaTime / deaccalerationDuration);
		else
			currentAnimationSpeed = Mathf.Min(targetAnimSpeed, currentAnimationSpeed + Time.deltaTime / accelerationDuration);
	}
}
