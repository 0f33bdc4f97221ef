/*
 * Turns a trigger collider into a zone that steers any MoveToTarget in the hierarchy of an
 * overlapping collider. While the collider overlaps, the trigger sends the mover a direction along
 * its forward axis on each physics step, and leaving the trigger switches that direction off.
 * Awake forces the collider into trigger mode and caches its bounds. The z extent of those bounds
 * scales how far the direction bends back toward the trigger.
 */
using UnityEngine;

/// <summary>
/// If MoveToTarget collided with this trigger, its target state is overridden by its transform direction.
/// </summary>
[RequireComponent(typeof(Collider))]
public class ForceDirectionalMovementTrigger : MonoBehaviour
{
	private Transform myTransform;
	private Collider myCollider;
	
	private Bounds myBounds;
	private Quaternion myOrientation;
	
	void Awake()
	{
		myTransform = transform;
		myCollider = gameObject.GetComponent<Collider>();
		myCollider.isTrigger = true;
		gameObject.layer = LayerMask.NameToLayer("Triggers");
		gameObject.tag = "Trigger";
		
		var collider = gameObject.GetComponent<Collider>();
		DebugHelper.GetColliderBounds(collider, out myBounds, out myOrientation);
	}
	
	void OnTriggerEnter(Collider other)
	{
		SetMoverState(other, true);
	}
	void OnTriggerStay(Collider other)
	{
		SetMoverState(other, true);
	}
	void OnTriggerExit(Collider other)
	{
		SetMoverState(other, false);
	}
	
	/// <summary>
	/// Enter and Stay both re-apply the override, so the direction is recomputed from the current
	/// positions on every physics step while the collider overlaps.
	/// </summary>
	private void SetMoverState(Collider other, bool state)
	{
		// GetComponentInParent lets a child collider of a mover count. Colliders without a
		// MoveToTarget above them are ignored.
		var otherMover = other.gameObject.GetComponentInParent<MoveToTarget>();
		
		if(otherMover != null)
		{
			if(state)
			{
				var otherTransform = otherMover.transform;
				var targetDirection = myTransform.forward;
				//Take smallest path to align with direction.
				if(Vector3.Dot(targetDirection, otherTransform.forward) < 0f)
					targetDirection = -targetDirection;
				
				// If the mover lies on the side opposite targetDirection, the direction is blended
				// toward the vector from the mover to the trigger's position. The weight is the
				// distance divided by extents.z, clamped to 0..1. For example, with extents.z 4, a
				// mover 2 units away gets an even blend, and at 4 units or more the direction
				// points straight at the trigger.
				var triggerToMover = otherTransform.position - myTransform.position;
				
				
				//Take smallest path to get out
				if(Vector3.Dot(targetDirection, triggerToMover) < 0f)
					targetDirection = Vector3.Lerp(targetDirection,-triggerToMover.normalized, Mathf.Clamp01(triggerToMover.magnitude / myBounds.extents.z));

				Debug.DrawRay(myTransform.position, targetDirection*10f, Color.blue);
				// The mover flattens this to the horizontal plane and normalizes it.
				otherMover.EnableDirectionOveride(targetDirection);
			}
			else
			{
				// Exit clears the override outright. Stay sets it again on the next physics step
				// while any such trigger still overlaps.
				otherMover.DisableDirectionOveride();
			}
		}
	}
	
	public void OnDrawGizmos()
	{
		Bounds bounds;
		Quaternion orientation;
		var collider = gameObject.GetComponent<Collider>();
		// Bounds are recomputed on every draw, so the gizmo follows collider edits in the editor
		// without Awake having run.
		DebugHelper.GetColliderBounds(collider, out bounds, out orientation);
		DebugHelper.DrawCube(bounds.center, orientation, bounds.extents * 2f, new Color(0f, 0f,1f,0.25f), gameObject);
		
		Gizmos.color = Color.blue;
		Gizmos.DrawSphere(bounds.center, bounds.extents.magnitude * 0.1f);
		var thickness = Mathf.Min(bounds.extents.x, bounds.extents.y) * 0.1f;
		// Arrows are drawn both ways along forward because the override can run in either
		// direction, depending on the mover's heading.
		DebugHelper.DrawArrow(bounds.center, bounds.center + transform.forward * bounds.extents.z, thickness, Color.blue);
		DebugHelper.DrawArrow(bounds.center, bounds.center + transform.forward * -bounds.extents.z, thickness, Color.blue);
	}
}
