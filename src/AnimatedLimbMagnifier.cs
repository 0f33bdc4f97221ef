using UnityEngine;
using System.Collections.Generic;

/*
 * This script scales the animation data of a chosen limb
 * This is to be used to make the legs longer! (Not the ridiculous big scale animations)
 * */
public class AnimatedLimbMagnifier : MonoBehaviour {

	public float rootYOffset;
	public Transform[] childBones;
	
	private Vector3[] identityLocalPosition;
	private Quaternion[] identityLocalRotations;
	private Vector3[] identityLocalScale;

	public bool fixMaxDistance 	= true;							// Set to true if the child bones should change their local position to prevent initial offset errors
	public float magnitude 		= 1.0f;							// The magnitute of the animation (This is good for 'exaggerations' or making minor animations more prominent)

	private Transform root;

	/// <summary>
	/// Records each bone's pose at start as the baseline. Each frame the animated pose is scaled
	/// away from that baseline by magnitude.
	/// </summary>
	void Start ()
	{
		if (this.childBones == null || this.childBones.Length == 0)
			return;
		
		Animator rootAnimator = GetComponentInParent<Animator>();
		if (rootAnimator == null)
			return; // The root does not exist, this script will not work
			
		// Get the roots transform
		root = rootAnimator.transform;
		
		// Add this bones transform to the beginning of the child bone array
		if (System.Array.IndexOf(this.childBones, this.transform) == -1)
		{
			// This bone is put first, so index 0 is the limb root when measuring heights.
			Transform[] newChildBones = new Transform[this.childBones.Length + 1];
			newChildBones[0] = this.transform;
			for (int i = 0; i < this.childBones.Length; i++)
				newChildBones[i + 1] = this.childBones[i];
				
			this.childBones = newChildBones;
		}
		
		// Store the animation-data that is the identity of the bones
		int bonesLength = this.childBones.Length;
		this.identityLocalRotations = new Quaternion[bonesLength];
		this.identityLocalScale = new Vector3[bonesLength];
		this.identityLocalPosition = new Vector3[bonesLength];
		
		for (int i = 0; i < bonesLength; i++)
		{
			this.identityLocalPosition[i] = this.childBones[i].localPosition;
			this.identityLocalRotations[i] = this.childBones[i].localRotation;
			this.identityLocalScale[i] = this.childBones[i].localScale;
		}
	}
	
	void LateUpdate()
	{
		if (this.root == null || this.childBones == null || this.childBones.Length == 0)
			return;
		
		// No magnitude modification applied, no calculations needed
		if (this.magnitude == 1f)
			return;
		
		// Store initial offset
		float foot			= this.childBones[0].position.y;
		float rootPos		= this.root.position.y + this.rootYOffset;
		float initialOffset	= foot - rootPos;
		
		// Modify the (local) animator values of the bone
		int bonesLength = this.childBones.Length;
		for (int i = 0; i < bonesLength; i++)
		{
			Transform childBone = this.childBones[i];
			
			// A magnitude above 1 extrapolates past the animated pose. For example, 2 doubles
			// every offset from the start pose.
			childBone.localPosition = Vector3.LerpUnclamped (this.identityLocalPosition[i], childBone.localPosition, this.magnitude);
			childBone.localRotation = Quaternion.LerpUnclamped (this.identityLocalRotations[i], childBone.localRotation, this.magnitude);
			childBone.localScale = Vector3.LerpUnclamped (this.identityLocalScale[i], childBone.localScale, this.magnitude);
		}
		
		// Adjust total leg length
		if (fixMaxDistance)
		{
			// Fix height offset distances if the child bones are changes only locally
			float newFoot		= this.childBones[0].position.y;									// Recalculate foot
			float newEnd		= this.childBones[this.childBones.Length - 1].position.y + this.rootYOffset;			// Recalculate end of leg
			
			float newLength		= newFoot - newEnd;													// All intermediate nodes will be interpolated between foot and end
			// Scales intermediate heights so the original root-to-first-bone height gap is kept.
			// newLength of 0 would divide by zero.
			float displacement	= initialOffset / newLength;										// Calculate the displacement per unit that needs to be applied
			
			// Loop through all intermediate nodes, skip the first
			for (int i = 1; i < bonesLength; i++)
			{
				Transform child = this.childBones[i];											// This child
				
				float percentage = (child.position.y - newFoot) * displacement;					// Calculate the percentage in the range 0 - 1
				
				child.position = new Vector3( child.position.x, newFoot + percentage, child.position.z);
			}
		}
	}
	// Takes the hierarchy structure the this.transform is part of
	// and adds the first child of all children recursively till there are no children left.
	[ContextMenu("Add all (first)children recursive")]
	void ContextMenuAutoPopulate()
	{
		List<Transform> parents = new List<Transform>();
		// Follows only the first child at each level, walking one chain down to a leaf.
		for (Transform current = this.transform; current != null && current.childCount > 0; current = current.GetChild(0))
		{
			parents.Add(current.GetChild(0));
		}
		
		childBones = parents.ToArray();
	}
}
