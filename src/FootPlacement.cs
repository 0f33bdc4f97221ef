/*
 * Plants two limb ends on the ground by steering two LimbIK solvers, blending their position
 * weight in when a foot is marked down and out when it is lifted. Start creates one target object
 * per limb under this object's parent and, when footplacementActive is set, adds two LimbIK
 * components chained upper arm, lower arm, chain end, with root as the chain root. IKleftDown and
 * IKrightDown (animation events) and the release methods set the FootDown flags. Update samples
 * the chain-end positions and their local x offsets in root space. LateUpdate then uses those
 * samples to release feet, move the targets and ease the weights.
 */
using UnityEngine;
using RootMotion.FinalIK;


//IK interface for footplacement
public class FootPlacement : MonoBehaviour {

	/// <summary>
	/// Start adds the LimbIK components only when this is true at that moment; Update and
	/// LateUpdate also check it every frame.
	/// </summary>
	public bool footplacementActive = true;

	private Transform IKTargetLinksVoor; // moves IKJoint
	private Transform IKTargetRechtsVoor; // moves IKJoint
	[Header("Make sure IKFootDown events are fired in Animation,Root is ribcage and foot is not in the chain ")]
	public Transform root; // reftrans for calculations

	public Transform leftIKChainEnd;
	public Transform RightIKChainEnd;
	public Transform leftLowerArm, leftUpperArm, rightLowerArm, rightUpperArm;

	private LimbIK limbLinksVoor; 
	private LimbIK limbRechtsVoor; 
	[Header("the distance after the footDown when the foot is lifted, 1 is behind the root -1 in front")]
	public float distance = 0.1f;
	[Header("interpolation bewteen IK and Animation")]
	public float Stickyness = 3;
	[Header("interpolationof targetIk position")]
	public float Smoothness = 5;
	float RechtsStifness;
	float LinksStifness;
	/// <summary>
	/// World positions of the chain ends, optionally flattened to ExactPlacementHeight, refreshed
	/// in Update; an unplanted target chases these.
	/// </summary>
	Vector3 LeftRelativePos, RightRelativePos;
	float RightTargetStifness;
	float LeftTargetStifness;
	[SerializeField] public Transform rightFoot, leftFoot;
	public bool FootDownRight, FootDownLeft;
	public float OffsetResultLeft;
	float OffsetResultRight;
	[SerializeField] bool PlaceAtExactHeight;
	[SerializeField] float ExactPlacementHeight;
	[SerializeField] float ExactPlacementHeightForFoot;
	//temp vars
	float deltaY;
	float posLinks, oldposLinks;
	float posRechts, oldposRechts;
	float leftBlendRate, rightBlendRate;
	/// <summary>
	/// Target position captured at the moment of foot down; a planted target is pulled back to it
	/// each frame.
	/// </summary>
	Vector3 rightpos= new Vector3();
	Vector3 leftpos= new Vector3();


	// Use this for initialization
	void Start () {
		//Add the targets && set targetstiffnness to 0 
		GameObject newtargetLinks = new GameObject("LeftIKtarget");
		GameObject newtargetRechts =  new GameObject("RightIKtarget");
		IKTargetLinksVoor = newtargetLinks.transform;
		IKTargetRechtsVoor = newtargetRechts.transform;
		// The targets sit under this object's parent, so they are not carried by this object's own
		// transform changes.
		newtargetLinks.transform.parent = this.transform.parent;
		newtargetRechts.transform.parent = this.transform.parent ;
		leftpos = IKTargetLinksVoor.position;
		rightpos = IKTargetRechtsVoor.position;


		FootDownRight = false;
		FootDownLeft = false;
		RightTargetStifness = 0;
		LeftTargetStifness = 0;
		if(footplacementActive){

			limbLinksVoor = this.gameObject.AddComponent<LimbIK>();
			limbRechtsVoor = this.gameObject.AddComponent<LimbIK>();
			LeftRelativePos = leftIKChainEnd.position;
			RightRelativePos = RightIKChainEnd.position;
			
			//this is to prevent the feet from flying off.
			IKTargetLinksVoor.position = 	LeftRelativePos;
			IKTargetRechtsVoor.position =	RightRelativePos;
			// Rotation weight 0 with maintainRotationWeight 1 makes each solver move only the
			// position while keeping the end bone's rotation.
			limbRechtsVoor.solver.IKRotationWeight = 0;
			limbLinksVoor.solver.IKRotationWeight = 0;
			limbRechtsVoor.solver.maintainRotationWeight = 1;
			limbLinksVoor.solver.maintainRotationWeight = 1;

			limbRechtsVoor.solver.SetChain (rightUpperArm, rightLowerArm, RightIKChainEnd, root );
			limbLinksVoor.solver.SetChain (leftUpperArm, leftLowerArm, leftIKChainEnd, root );

			limbLinksVoor.solver.target = IKTargetLinksVoor;
			limbRechtsVoor.solver.target = IKTargetRechtsVoor;
		
		
		}
	}
	public void IKreleaseLeft() {FootDownLeft=false;}
	public void IKreleaseRight() {FootDownRight=false;}
	
	/// <summary>
	/// Captures where the target is now as the plant point, so the foot holds the spot it reached
	/// when the event fired.
	/// </summary>
	public void IKrightDown(){
		FootDownRight=true;
		rightpos = IKTargetRechtsVoor.position;
	}
	public void IKleftDown(){
		leftpos = IKTargetLinksVoor.position;
		FootDownLeft=true;
	}
	void Update() {
		if(footplacementActive){
			if(PlaceAtExactHeight){
				LeftRelativePos = new Vector3 (leftIKChainEnd.position.x, ExactPlacementHeight, leftIKChainEnd.position.z) ;
				RightRelativePos = new Vector3 (RightIKChainEnd.position.x, ExactPlacementHeight, RightIKChainEnd.position.z);
			}else{
				LeftRelativePos = leftIKChainEnd.position ;
				RightRelativePos = RightIKChainEnd.position ;
			}
			// Local x of each chain end in root space; LateUpdate compares this against distance
			// to decide when a planted foot lifts.
			OffsetResultRight = this.root.transform.InverseTransformPoint(RightRelativePos).x; // gives proper offset
			OffsetResultLeft = this.root.transform.InverseTransformPoint(LeftRelativePos).x;


		}
	}
 
	// Update is called once per frame
	void LateUpdate () {
		if(footplacementActive){


			// A foot is released only while the other is planted. With distance 0.1, a left offset
			// of 0.15 and the right foot down, the left is released. Left is checked first, so if
			// both are down and both past distance, the left is released and the right then stays
			// planted.
			if(OffsetResultLeft>distance && FootDownRight){
				FootDownLeft=false;
			}
			if(OffsetResultRight>distance && FootDownLeft){
				FootDownRight=false;
			}
			if(!FootDownLeft){
				// Unplanted targets chase the chain end at Smoothness·dt per frame, e.g. 5 × 0.016
				// = 8% of the gap. Planted targets use five times that rate, 40%.
				IKTargetLinksVoor.position = Vector3.Lerp(IKTargetLinksVoor.position,LeftRelativePos,Smoothness*Time.smoothDeltaTime) ;
				LeftTargetStifness = 0;
				leftBlendRate = 1;
			}
			if(FootDownLeft){
				IKTargetLinksVoor.position = Vector3.Lerp(IKTargetLinksVoor.position, leftpos,Smoothness*5*Time.smoothDeltaTime) ;
				// The blend rates scale the weight blend: blending in (4) is four times faster
				// than blending out (1).
				leftBlendRate = 4;
				LeftTargetStifness = 1;
				if(PlaceAtExactHeight){
					// Height is forced after the lerp so the pinned target never drifts off the
					// exact placement plane.
					IKTargetLinksVoor.position = new Vector3(IKTargetLinksVoor.position.x,ExactPlacementHeight,IKTargetLinksVoor.position.z);
				}
			}
			if(!FootDownRight){
				IKTargetRechtsVoor.position = Vector3.Lerp(IKTargetRechtsVoor.position,RightRelativePos,Smoothness*Time.smoothDeltaTime) ;
				RightTargetStifness = 0;
				rightBlendRate = 1;
			}
			if(FootDownRight){
				IKTargetRechtsVoor.position = Vector3.Lerp(	IKTargetRechtsVoor.position,rightpos, Smoothness*5*Time.smoothDeltaTime) ;
				rightBlendRate = 4;
				RightTargetStifness = 1;
				if(PlaceAtExactHeight){
					IKTargetRechtsVoor.position = new Vector3(IKTargetRechtsVoor.position.x,ExactPlacementHeight,IKTargetRechtsVoor.position.z);
				}
			}



			// Exponential approach, not a timed tween: with Stickyness 3, blend rate 4 and 0.016 s the
			// weight closes about 19% of the gap per frame.
			RechtsStifness = Mathf.Lerp(RechtsStifness,RightTargetStifness,Stickyness*rightBlendRate*Time.smoothDeltaTime);
			LinksStifness = Mathf.Lerp(LinksStifness,LeftTargetStifness ,Stickyness*leftBlendRate* Time.smoothDeltaTime);

			// Mathf.Lerp clamps its factor, so each weight stays between its previous value and a
			// target of 0 or 1, within 0 to 1.
			limbRechtsVoor.solver.IKPositionWeight = RechtsStifness;
			limbLinksVoor.solver.IKPositionWeight = LinksStifness;
			if(PlaceAtExactHeight){
				// Only raises a foot below the floor height and never lowers it.
				if(rightFoot.position.y < ExactPlacementHeightForFoot) {rightFoot.position = new Vector3(rightFoot.position.x,ExactPlacementHeightForFoot,rightFoot.position.z);}
				if(leftFoot.position.y < ExactPlacementHeightForFoot) {leftFoot.position = new Vector3(leftFoot.position.x,ExactPlacementHeightForFoot,leftFoot.position.z);}
			}
		}
	}




}
