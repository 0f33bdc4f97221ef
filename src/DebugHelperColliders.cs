using UnityEngine;

public static partial class DebugHelper
{
    /// <summary>
    /// A box collider in world space: bounds centred on its world center and sized by its size times
    /// the object's scale, with the transform's rotation giving the box's axes (Bounds itself is
    /// axis-aligned).
    /// </summary>
    static public void GetBoxColliderBounds(BoxCollider collider, out Bounds bounds, out Quaternion rotation)
    {
        Matrix4x4 localToWorldMatrix = collider.transform.localToWorldMatrix;
        Matrix4x4 localColliderMatrix = Matrix4x4.TRS(collider.center, Quaternion.identity, collider.size);

        Matrix4x4 colliderMatrix = localToWorldMatrix * localColliderMatrix;

        bounds = new Bounds(colliderMatrix.GetPosition(), colliderMatrix.GetScale());
        rotation = collider.transform.rotation;
    }
}
