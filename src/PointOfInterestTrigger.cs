/*
 * Marks a trigger volume whose child transforms are candidate target points. Start makes the
 * required collider a trigger on the Triggers layer and caches the transform that GetClosestTarget
 * reads, so that query needs Start to have run; the gizmo draws the volume, its centre and arrows
 * to each point.
 */
using UnityEngine;

[RequireComponent (typeof(Collider))]
public class PointOfInterestTrigger : MonoBehaviour {
	
	#region Private vars
	
	private Transform					myTransform;
	#endregion Private vars
	
	#region Monobehaviour methods
	void Start () {
		myTransform = transform; 		// cache for performance
		Collider collider = gameObject.GetComponent<Collider>();
		collider.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("Triggers");
	}
	
	/// <summary>
	/// Linear scan by squared distance; the first of equally close children wins, and with no
	/// children the input point comes back unchanged.
	/// </summary>
	public Vector3 GetClosestTarget(Vector3 from) {
		float shortestDistanceSqr = float.MaxValue;
		int idx = -1;
		for (int i = 0; i < myTransform.childCount; ++i) {
			float newDist = (from - myTransform.GetChild(i).position).sqrMagnitude;
			if (newDist < shortestDistanceSqr) {
				shortestDistanceSqr = newDist;
				idx = i;
			}
		}
		return idx != -1 ? myTransform.GetChild(idx).position : from;
	}
	
	void OnDrawGizmos() {
		Bounds colliderBounds;
		Quaternion colliderRotation;
		Collider collider = gameObject.GetComponent<Collider>();
		DebugHelper.GetColliderBounds(collider, out colliderBounds, out colliderRotation);
		
		DebugHelper.DrawCube(colliderBounds.center, colliderRotation, colliderBounds.extents * 2f, new Color(0, 1, 1, 0.5f), null, 2);
		Gizmos.color = new Color(0, 1, 1, 0.5f);
		Gizmos.DrawSphere(colliderBounds.center, colliderBounds.extents.magnitude / 5f);
		
		float l = Mathf.Min(colliderBounds.extents.x, colliderBounds.extents.y) * 0.1f;
		
		foreach (Transform child in transform) {
			DebugHelper.DrawArrow(colliderBounds.center, child.position, l, Color.yellow);
			Gizmos.DrawSphere(child.position, colliderBounds.extents.magnitude / 10f);
		}
	}

	#endregion Monobehaviour methods

}
