using UnityEngine;
using System;

/// <summary>
/// Steers the creature toward a target (or around obstacles ahead), bends its spine, tail and neck
/// with the turn, and matches animator speed to walking speed.
/// </summary>
public class FreerangeFollower : MonoBehaviour {
	#region References

	[Tooltip("A gameobject positioned ahead of the camera, or another dino")]
	public Transform target;
	

	//Animation data
	[SerializeField]
	private bool creatureMovesin3Dspace;
	[SerializeField]
	private bool invertAxis;
	[SerializeField]
	private bool banking;
	[SerializeField]
	private bool runningBank;
	[SerializeField]
	private Transform bankingRef;
	[SerializeField]
	private GameObject movementReference;	// Used to calculate pivot center of rotation offset
	[SerializeField]
	private LayerMask enviromentLayer;	// CollisionDetection layer mask
	[Tooltip("Add all spine bones, start at the Pelvis!")]
	[SerializeField]
	private Transform[] spines;	// These bones are bended to simulate the character turning the body
	public Transform[] tailNodes;
	public Transform[] neckNodes;
	#endregion
	#region private members
	private Animator animator;
	private Quaternion[] tailPreviousRotations;

	private float differenceAngle;					// Track the difference between the neck-target and its actual repositioning

	private float springLookatSpeed1;
	private float springLookatSpeed2;
	private float springDiff1;
	private float springDiff2;
	private float springResult1;
	private float springResult2;
	private GameObject intersector;					// The spherical detection check around the character
	private Transform myTransform;					// Its own transform
	private SmoothQuaternion smoothRotation;		// Instance of the custom SmoothQuaternion class
	private float steerAnglePercentage;				// The angle in percentage steered
	private float centerOfMassSwayEased;			// Moves the pivot center of rotation along the horizontal axis (Used when movementReference is not assigned)
	private bool spineBendInitialzed;				// Is initilized?
	private float[] spineBendWeights;				// Multiplcation values that determine how much the spine should be bended
	private float spineBendAngleEased;				// Eased angle actually applied
	private float actualSpeed;
	private bool Avoiding;							// Flag used when detecting a nearby object
	private Vector3 AltTargetPos;					// Alternative spot to move towards
	private Vector3 OldAltTargetPos;
	private float nexttime = 0;
	private Transform moveRefTrans;
	private float AvoidanceInterlace;

	#endregion
	#region public camera path members
		[Tooltip("Depth of the raycasting")]
		[Range(0,50)]
		[SerializeField] private int MAX_DISTANCE=26;

		[Range(0, 20)]
		[Tooltip("Radius of the intersectionSphere")]
		[SerializeField]  
		private float collisionSphereScale=5f;
	#endregion

	#region edittor members
		public float AnimatorSpeedMultiple                   = 0.55f;		// Multiplier to balance moving speed and animator walking speed
		[SerializeField]
		private float bankingAmount                 = 4f;           // If the character bends sideways, by which amount?
		[SerializeField]
		private float upVectorLevelingSpeed         = 1f;           // If e.g. the steering angle ==0, how fast does the up vector level out? 0 == slow, 1 == one frame
		[Range(0, 1280)]
		[Tooltip("Rotation acceleration-speed, expressed in degrees per second")]
		[SerializeField]
		private float steerAcceleration             = 25f;
		[Tooltip("Rotation maximum-speed, expressed in degrees per second")]
		[Range(0, 1280)]
		[SerializeField]  
		private float steerMaxSpeed                 = 50f;
		[SerializeField]
		[Tooltip("Speed (duration = 1/speed) it takes to roughly get to a full stop")]
		[Range(0, 5)]
		private float steerDeaccelerationSpeed      = 1f;
		[Tooltip("Its constant forward velocity")]
		[Range(0, 50)]
		[SerializeField]  
		private float movementSpeedForward          = 2f;
		[Tooltip("Its forward velocity when turning around")]
		[Range(0, 50)]
		[SerializeField]  
		private float movementSpeedMaxCorner        = 1.5f;
		[SerializeField]
		[Tooltip("ONLY 2D! This value controlls the rotation-pivot offset. Best value is roughly half the boundingbox width.")]
		private float centerOfMassSway2D            = 1f;
		[Range(0, 5)]
		[SerializeField]
		private float spinesBendPercentage          = 1.5f; // Bend strength of the character spine
		[SerializeField]
		private float spineAndWeightEaseSpeed       = 1f;    // Easing applied to spine bending and position of pivot
		private int interval = 1;
		#region camera path values
		public float springTwistSpeed1  = 0.001f;
		public float springTwistSpeed2  = 0.001f;
		
		public float springFriction1    = 0.95f;
		public float springFriction2    = 0.9f;
		
		public float sweepAngleMultiplier   = 10f;
		
		public float BendLimit = 5f;
		
		public float activationDelay = 1f;
		
		public float tailNearFollowSpeed = 2.5f;
		public float tailFarFollowSpeed = 0.75f;
		public float neckNearFollowSpeed = 0.75f;
		public float neckFarFollowSpeed = 2.0f;
		public bool keepTailOrientation = true;
		#endregion
		private float AvoidanceInterval = 0.7f;
		public bool CollisionChecking = true;
	#endregion
	#region getters & setters
		public float SteerAngle{get;private set;}
		public Quaternion MovementRotation{get;private set;}
	#endregion

	#region unity events
	void Start () {

		//INFO: This prevents the dino from stumbling on placed objects in certain scenes
		if (FindObjectOfType<ARView>()!=null)
		{
			CollisionChecking=false;
		}
		nexttime = 0;
		if (target==null) {
			target=GameObject.FindGameObjectWithTag("Dinosaur Target").transform;
		}
		// movementReference must be assigned, since it is dereferenced here with no null check.
		moveRefTrans = movementReference.transform;
		intersector = new GameObject("intersectorSphere");
		smoothRotation			= new SmoothQuaternion(this.transform.rotation, steerAcceleration, steerMaxSpeed, steerDeaccelerationSpeed);
		myTransform = transform;
		MovementRotation = myTransform.rotation;
		InitializeSpineBendWeights ();
		
		animator = GetComponent<Animator>();

		// Stores each tail node's parent rotation so the tail can lag behind the body's turns.
		tailPreviousRotations  = new Quaternion[tailNodes.Length] ;
		for(int i = 0; i < tailNodes.Length; i++)
		{
			tailPreviousRotations[i] = tailNodes[i].parent.rotation;
		}
	}

	void Update(){
		// Once avoidance starts, it stays on for AvoidanceInterval (0.7 s) before a new detour can
		// be chosen.
		if (Avoiding) {
			AvoidanceInterlace += Time.deltaTime;
			if(AvoidanceInterlace > AvoidanceInterval)
			{
				Avoiding = false;
				AvoidanceInterlace = 0;
			}
		}
			CalculateNewDirection ();
	}
	
	void LateUpdate ()	{
		DoSmoothLookAtDirection();
		CalculateSpineBending ();
	}
	#endregion

	private void CalculateNewDirection()
	{
		float deltaTime = Time.deltaTime;						// Store deltaTime for current frame
		// A zero deltaTime (for example while paused) is replaced by 0.33 s so the division by
		// deltaTime below never divides by zero.
		if (deltaTime == 0) 									// Prevent stationary state
			deltaTime = 0.33f;									// Set to aprox 2 fps (minimum value)
		
		Vector3 position = GetTargetPosition ();			// Get the position where this creature is aiming for
		
		// Set all easable values
		smoothRotation.accelerationSpeed  = steerAcceleration;
		smoothRotation.maxSpeed           = steerMaxSpeed;
		smoothRotation.deaccelerateSpeed  = steerDeaccelerationSpeed;

		// Calculate rotation parameters
		Vector3 lookAtVector              = position - myTransform.position;				// Direction vector from setter to target position
		Vector3 cross                     = Vector3.Cross (lookAtVector, myTransform.forward);// Cross product of the current forward velocity and the direction vector to target position
		// Flips the cross product to the creature's up side so the wanted rotation never ends up
		// upside down.
		if (Vector3.Dot (cross, myTransform.up) < 0)										// If they are of different siteness (value below zero)...
		{
			cross *= -1;																	// ...invert the cross product
		}
		
		if (!creatureMovesin3Dspace)														// if walking only horizotally
		{
			lookAtVector.y = 0;															// ingnore change vertically
			cross = Vector3.up;															// and by default align the up-axis with World.Up!
		}
		else																			// if walking free in air/water
		{
			cross.Normalize();
		}

		// Find rotation the creature wants to target is position
		Quaternion wantedRotation = Quaternion.LookRotation (lookAtVector, cross);
		
		// Get the position of the referenceGameObject (used further down to calculate the pivot offset)
		Vector3 pivotHipPosition = this.moveRefTrans.position;			// Position of the hip motion reference node
		Vector3 pivotPosition	 = new Vector3 (pivotHipPosition.x, myTransform.position.y, pivotHipPosition.z);
		                                       		
		// Calculate the rotation this creature is going to rotate with this frame. Smoothed by the Quaternion utility class.
		Quaternion moveAngle	= smoothRotation.MoveToTarget( wantedRotation, deltaTime);
		
		// Calculate the current angle that this creature wants to turn
		float currentAngle = Vector3.Angle(myTransform.forward, moveAngle * Vector3.forward);
		// Turn rate in degrees per second; for example a 1° turn in a 0.02 s frame gives 50°/s.
		float steerSpeed = currentAngle / deltaTime;
		
		// Calculate the normalized (0-1) value of the steering angle related to the maximum allowed steering speed
		this.steerAnglePercentage = Mathf.Clamp(steerSpeed / this.steerMaxSpeed, 0, this.steerMaxSpeed);
		
		if (creatureMovesin3Dspace)
		{
			// If moving in 3D, don't offset the pivot and rotate according to the smoothed rotation
			this.myTransform.rotation = Quaternion.LookRotation (moveAngle * Vector3.forward, Vector3.Lerp(moveAngle * Vector3.up, Vector3.up, 1f * this.upVectorLevelingSpeed));
			this.smoothRotation.SetCurrentValue(this.myTransform.rotation);
		}
		else
		{
			// Offset the pivot right when turning left (and left when turning right). Left is negative, right is positive.
			float steer = Mathf.Clamp01(steerAnglePercentage) * centerOfMassSway2D;
			// A negative dot with right means the turn is to the left; the sway then stays
			// positive while the angle becomes negative.
			if (Vector3.Dot (moveAngle * Vector3.forward, (myTransform.right)) < 0)
			{	// Turning Left
				currentAngle *= -1;
				steerSpeed *= -1;				
			}
			else
			{	// Turning Right
				steer *= -1;
			}
			
			// Interpolate the center of mass sway horizontally
			this.centerOfMassSwayEased = Mathf.Lerp (this.centerOfMassSwayEased, steer, deltaTime * this.spineAndWeightEaseSpeed);
			pivotPosition += moveAngle * (Vector3.right * this.centerOfMassSwayEased);
			
			// Rotate the entire creature around the newly calculated pivot center
			this.myTransform.RotateAround (pivotPosition, moveAngle * Vector3.up, currentAngle);		// Has to be done with offset!
		}
		
		this.SteerAngle = steerSpeed;						// Store the angle
		this.MovementRotation = moveAngle;					// Store the current rotation
		
		// Animator speed control
		// Store the actual speed this creature *should* have at which it would walk
		this.actualSpeed = Mathf.Lerp (movementSpeedForward, movementSpeedMaxCorner, steerAnglePercentage);
		// Control by how much fraction it's walking animation should be influenced by the turning state 1 == full walkspeed, 0 == stationary
		animator.speed = AnimatorSpeedMultiple * actualSpeed;
		
		// Move the creature according to the actual forward speeds and offsets
		if (!creatureMovesin3Dspace)
		{
			this.myTransform.Translate (MovementRotation * Vector3.forward * actualSpeed * deltaTime, Space.World);
		}
		else
		{
			// In 3D the creature moves along the reference bone's forward or right axis, depending
			// on how the rig is oriented, at the constant forward speed.
			if (invertAxis) {
				transform.Translate (this.moveRefTrans.forward * movementSpeedForward * Time.deltaTime, Space.World);
			}
			else{
				transform.Translate (this.moveRefTrans.right * movementSpeedForward * Time.deltaTime, Space.World);
			}
		}
	
	}
	private Vector3 GetTargetPosition()
	{
		if (!CollisionChecking) {
			return target.position;
		}
		// Checks a sphere MAX_DISTANCE ahead; any collider in it, on any layer, starts avoidance.
		Collider[] colliders =  Physics.OverlapSphere (this.transform.TransformPoint (0, 0, MAX_DISTANCE), collisionSphereScale);
		if (colliders.Length > 0) {
			// The detour is chosen once per avoidance period, so the target does not jump every
			// frame.
			if(!Avoiding)
			{
				Avoiding = true;
				AltTargetPos = FindAlternativeTarget();
			}

			Debug.DrawLine(this.transform.position, AltTargetPos, Color.red);
			return AltTargetPos;
		}


		Debug.DrawLine(this.transform.position, this.transform.TransformPoint (0, 0, MAX_DISTANCE), Color.red);
		Debug.DrawLine(this.transform.position, this.transform.TransformPoint (0, 0, MAX_DISTANCE-collisionSphereScale*0.5f), Color.black);
		Avoiding = false;
		return target.position;
	}

	private Boolean HasCollision()
	{	// Check for objects detected in the forward moving raycast
		if (FireRaycastFromDino (Vector3.right).distance < MAX_DISTANCE) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Tries sphere spots in order: front right, front left, right side, left side. If every spot
	/// is blocked, it heads backward.
	/// </summary>
	private Vector3 FindAlternativeTarget(){
		Collider[] colliders =  Physics.OverlapSphere (this.transform.TransformPoint (MAX_DISTANCE*1f, 0, MAX_DISTANCE), collisionSphereScale);
		if (colliders.Length == 0)
		{
			return this.transform.TransformPoint (MAX_DISTANCE*1f, 0, MAX_DISTANCE*1f);
		}
		colliders =  Physics.OverlapSphere (this.transform.TransformPoint (MAX_DISTANCE*-1f, 0, MAX_DISTANCE), collisionSphereScale);
		if (colliders.Length == 0)
		{
			return this.transform.TransformPoint (MAX_DISTANCE*-1f, 0, MAX_DISTANCE*1f);
		}
		colliders =  Physics.OverlapSphere (this.transform.TransformPoint (MAX_DISTANCE*0.5f, 0, 0), collisionSphereScale);
		if (colliders.Length == 0)
		{
			return this.transform.TransformPoint (MAX_DISTANCE*0.5f, 0, 0);
		}
		colliders =  Physics.OverlapSphere (this.transform.TransformPoint (MAX_DISTANCE*-0.5f, 0, 0), collisionSphereScale);
		if (colliders.Length == 0)
		{
			return this.transform.TransformPoint (MAX_DISTANCE*-0.5f, 0, 0);
		}

		return this.transform.TransformPoint (MAX_DISTANCE*0.01f, 0, MAX_DISTANCE*-1);
	
	}

	private RaycastHit FireRaycastFromDino(Vector3 direction)
	{
		int distance=999;
		RaycastHit raycastHit;

		Ray ray = new Ray (transform.position,transform.rotation * direction * distance);

		if (Physics.SphereCast (ray, 20f,out raycastHit) && ((int)enviromentLayer == ((int)enviromentLayer | (1 << raycastHit.transform.gameObject.layer))) && raycastHit.distance < distance) {
			return raycastHit;
		}

		return raycastHit;
	}	

	private void InitializeSpineBendWeights()
	{

		// Needs at least two spines that include the movement reference; otherwise spine bending
		// stays off.
		if (movementReference == null || spines == null || spines.Length < 2 ) {
			return;
		}
		if (Array.IndexOf (spines, movementReference.transform) == -1) {
			return;
		}
		// Calculate the distances between the spines
		int spineLength = spines.Length - 1;
		this.spineBendWeights = new float[spineLength];

		Vector3 referencePosition   = this.moveRefTrans.position;			// Position of the spine joint around which the spines should bend
		Vector3 referenceForward    = Vector3.forward;
		float spineDistanceSum     = 0;						// Sum of all distances to be used for normalization
		// Each spine's weight is its length to the next bone, normalised over the chain. For
		// example, lengths 1, 1 and 3 give 0.2, 0.2 and 0.6. The reference bone is skipped and
		// keeps weight 0.
		for (int i = 0; i < spineLength ;i++)		// Run through all spines skipping the referenceObject (!!! Pelvis must be spine 0 !!!)
		{
			if (spines[i] == this.moveRefTrans)
				continue;
			
			// Should this ever prove to be too slow, disconnect all spines before runtime, cache the hipDistance between spines. Move the references in front of the spines.
			// After this you can connect the spines-chain again.
			float length     = (spines[i+1].position - spines[i].position).magnitude;
			spineDistanceSum += length;						// Sum the distance of this spine part
			this.spineBendWeights[i] = length;					// Store the bend weight of this spine part
		}
		
		// Calculate the roughly expected circular radius for each spine to determine how much translation it adds to the bending
		for (int i = 0; i < spineLength; i++)
		{
			// If e.g. the current spine takes 1/5th of the whole length, it will contribute 1/5th to the overall bending
			this.spineBendWeights[i] /= spineDistanceSum;				// Store the normalized value
		}
		
		this.spineBendInitialzed = true;
	}
	private void CalculateSpineBending()
	{
		if (!this.spineBendInitialzed || spines == null || spines.Length < 2)
			return;

		// Operate on local variables that are atomic quite fast
		Transform mvt = this.movementReference.transform;

		Vector3 hipPosition = mvt.position;

		// Rotation, simulate bending of the spine around its hip
		this.spineBendAngleEased = Mathf.Lerp (this.spineBendAngleEased, -this.SteerAngle, Time.deltaTime * this.spineAndWeightEaseSpeed);	// Ease the angle-movement of the spine bend
		
		int spineLength = spines.Length - 1;
		for (int i = 0; i < spineLength; i++)
		{
			if (spines[i] == mvt)
				continue;												// Skip reference object
			
			// Backup initial offset position
			Vector3 posTmp = spines[i+1].position;							// Backup next-spine position
			
			// Rotate Spine around Y-Axis
			spines[i].localRotation *= Quaternion.Euler(0, (this.spineBendAngleEased * this.spineBendWeights[i] * this.spinesBendPercentage), 0);	// Rotate spine around the Y axis and scale by spine-length
		}
		spines[0].position	-= mvt.position - hipPosition;
	}

	private void DoSmoothLookAtDirection()
	{
		if (banking && movementReference.transform.childCount > 0) {
			movementReference.transform.GetChild(0).localRotation = Quaternion.Euler (0, 0, (springResult1  )*2);
		}
		if (runningBank) {
			bankingRef.transform.localRotation*= Quaternion.Euler (springResult1*bankingAmount, 0, 0);
		}

		
		// Two damped springs chase the same steer-driven value. Spring 1 drives the banking and
		// spring 2 drives the tail and neck. Each is clamped to plus or minus BendLimit.
		float perc =  SteerAngle* (sweepAngleMultiplier/2)* Time.deltaTime;
		
		springDiff1 = springTwistSpeed1 * (perc - springResult1);
		springLookatSpeed1 += springDiff1;
		springLookatSpeed1 *= springFriction1;
		springResult1 += springLookatSpeed1;
		springDiff2 = springTwistSpeed2 * (perc - springResult2);
		springLookatSpeed2 += springDiff2;
		springLookatSpeed2 *= springFriction2;
		springResult2 += springLookatSpeed2;
		// limit spring movement
		springResult1 = Mathf.Clamp(springResult1, -1*BendLimit, BendLimit);
		springResult2 = Mathf.Clamp(springResult2, -1*BendLimit, BendLimit);
		if (tailPreviousRotations.Length > 0) {
			// The first tail node is turned against the spring so the tail swings opposite the
			// turn.
			tailNodes[0].eulerAngles = new Vector3(tailNodes[0].eulerAngles.x, tailNodes[0].parent.eulerAngles.y - springResult2,tailNodes[0].eulerAngles.z );
			if (tailPreviousRotations.Length > 1) {
				for(int i = 1; i < tailPreviousRotations.Length; i++)
				{
					AnimateTailNode(i);
				}	
			}
		}

		int i2 = neckNodes.Length;
		while(--i2 > -1)
		{
			AnimateNeckNode(i2);
		}
	}

	private void AnimateNeckNode(int idx){
		// Runs from 0 at the first node to 1 at the last; a single node counts as the first.
		float progress = neckNodes.Length > 1 ? (float)idx / (float)(neckNodes.Length - 1) : 0f;
		Vector3 previousRot = neckNodes[idx].eulerAngles;
		neckNodes[idx].eulerAngles = new Vector3(previousRot.x, previousRot.y + springResult2 * Mathf.Lerp(neckNearFollowSpeed, neckFarFollowSpeed, progress), previousRot.z);
	}

	private void AnimateTailNode(int idx){
		// Nodes further along the tail follow their parent more slowly, giving a trailing whip.
		float progress = (float)idx / (float)(tailNodes.Length - 1);
		tailPreviousRotations[idx] = Quaternion.Slerp(tailPreviousRotations[idx],tailNodes[idx].parent.rotation, Mathf.Lerp(tailNearFollowSpeed, tailFarFollowSpeed, progress) * Time.deltaTime);

		Vector3 previousRot = tailNodes[idx].eulerAngles;
		if (keepTailOrientation)
		{
			tailNodes[idx].eulerAngles = new Vector3(previousRot.x, tailPreviousRotations[idx].eulerAngles.y, previousRot.z );
		}
	}
}
