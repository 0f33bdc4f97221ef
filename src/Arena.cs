/*
 * Draws a half-transparent cyan box gizmo around each direct child's collider bounds, rotated to
 * match the collider, for viewing in the editor.
 */
using UnityEngine;

public class Arena : MonoBehaviour {

	void OnDrawGizmos() {
		foreach (Transform child in transform) {
			Collider collider = child.GetComponent<Collider>();
			Bounds colliderBounds;
			Quaternion colliderRotation;
			DebugHelper.GetColliderBounds(collider, out colliderBounds, out colliderRotation);
			
			DebugHelper.DrawCube(colliderBounds.center, colliderRotation, colliderBounds.extents * 2f, new Color(0, 1, 1, 0.5f), null, 2);
		}
	}
}
