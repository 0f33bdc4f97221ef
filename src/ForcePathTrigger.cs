/*
 * Hands creatures that enter this object's trigger colliders over to a spline path and returns
 * them to nav-mesh movement when the path ends. Start turns each child collider into a trigger on
 * the Triggers layer and hooks its enter event; an entering creature's MoveToTarget is switched to
 * a spline provider, run in reverse when it entered nearer the last node. LateUpdate polls those
 * providers and releases finished movers.
 */
using UnityEngine;
using System.Collections.Generic;

public class ForcePathTrigger : MonoBehaviour {

	#region Private vars
	
	private Spline 						spline;
	
	private ColliderEventHook[] 		colliderHooks;
	
	#endregion Private vars
	
	#region Public vars
	
	public bool 						isBidirectional						= true;
	public bool 						doResetNavMeshMovement 				= true;
	
	#endregion Public vars
	
	#region Monobehaviour methods
	
	/// <summary>
	/// A mover stays listed from hand-over until its provider finishes, which blocks a second
	/// hand-over while it is on the path.
	/// </summary>
	private List<MoveToTarget> activeMovers = new List<MoveToTarget>();
	private List<SplineTargetProvider> activeProviders = new List<SplineTargetProvider>();
	
	void Start () {
		spline = gameObject.GetComponentInChildren<Spline>(); // in case path is not child
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		colliderHooks = new ColliderEventHook[colliders.Length];
		for (int i = 0; i < colliders.Length; ++i) {
			colliders[i].isTrigger = true;
			colliders[i].gameObject.layer = LayerMask.NameToLayer("Triggers");
			colliderHooks[i] = colliders[i].gameObject.AddComponent<ColliderEventHook>();
			colliderHooks[i].TriggerEnter += StartPathAnimation;
		}
	}
	
	private void StartPathAnimation (Collider collider) {
		if (spline == null || spline.splineNodesArray.Count == 0) return;

		int lastNode = spline.splineNodesArray.Count - 1;
		
		// True when the collider is farther from the first node than from the last, by squared
		// distance; 100 versus 4 means it entered near the end.
		bool reversePath = (spline.splineNodesArray[0].transform.position - collider.transform.position).sqrMagnitude > (spline.splineNodesArray[lastNode].transform.position - collider.transform.position).sqrMagnitude;
		
		MoveToTarget mover = collider.gameObject.GetComponentInParent<MoveToTarget>();
		if (mover == null || activeMovers.Contains(mover)) return;
		activeMovers.Add(mover);
		
		SplineTargetProvider provider = mover.SetTargetProvider(PathTargetProviderType.spline) as SplineTargetProvider;
		if (provider != null) {
			// A one-way trigger runs the spline forward whatever the entry side.
			provider.reversed = isBidirectional && reversePath;
			provider.spline = spline;
			activeProviders.Add(provider);
		}
	}

	private void OnDestroy() {
		if (colliderHooks != null) {
			// Removes the hooks this trigger added to its colliders.
			for (int i = colliderHooks.Length - 1; i > -1; --i) {
				Destroy(colliderHooks[i]);
			}
			colliderHooks = null;
		}
	}

	void LateUpdate() {
		int i = activeProviders.Count;
		if (i > 0) {
			// Iterating backward keeps indices valid while entries are removed.
			while (--i > -1) {
				// A provider destroyed with its creature is dropped.
				if (activeProviders[i] == null) activeProviders.RemoveAt(i);
				else if (activeProviders[i].CheckEndOfState()) {
					MoveToTarget mover = activeProviders[i].gameObject.GetComponentInParent<MoveToTarget>();
					if (mover == null) continue;
					if (doResetNavMeshMovement) mover.SetTargetProvider(PathTargetProviderType.navMesh);
					activeMovers.Remove(mover);
					activeProviders.RemoveAt(i);
				}
			}
		}
	}

	void OnDrawGizmos() {
		Bounds colliderBounds;
		Quaternion colliderRotation;
		Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
		foreach (Collider collider in colliders) {
			DebugHelper.GetColliderBounds(collider, out colliderBounds, out colliderRotation);
			
			DebugHelper.DrawCube(colliderBounds.center, colliderRotation, colliderBounds.extents * 2f, new Color(1, 0, 1, 0.5f), null, 2);
		}
	}
	#endregion Monobehaviour methods

}
