/*
 * Draws debug shapes in immediate mode and computes collider bounds. Every Draw* shape method goes
 * through DrawGeometry. DrawGeometry picks a lazily built vertex-colour material by alpha, sets
 * its colour, and draws a stored GeometryCreator mesh once per shader pass with
 * Graphics.DrawMeshNow. Arrow and exclamation shapes are built from several primitives. Bounds and
 * RectTransform outlines are drawn as line segments with Debug.DrawLine. The two materials are
 * static and shared by all calls, so each draw overwrites the colour left by the previous one.
 */
using System;
using UnityEngine;

public static partial class DebugHelper
{
    static private Material vertexMaterialOpaque = null;
    static private Material vertexMaterialTransp = null;
    static private Material vertexMaterialOutline = null;

    /// <summary>
    /// Reference instant for GetTime, captured on the first call and never reset afterwards.
    /// </summary>
    static private DateTime identityTime;
    static private bool identitySet = false;

    /// <summary>
    /// Only the first call records the time. Later calls leave identityTime unchanged.
    /// </summary>
    static private void InitIdentityTime()
    {
        if (!identitySet)
        {
            identityTime = DateTime.Now;
        }

        identitySet = true;
    }

    /// <summary>
    /// Elapsed milliseconds since the first timing call: 1.5 seconds later it returns about 1500.
    /// </summary>
    static private Double GetTime()
    {
        InitIdentityTime();

        return (DateTime.Now - identityTime).TotalMilliseconds;
    }

    /// <summary>
    /// Built from the named shader on first use and then cached. Every opaque draw shares this one
    /// instance.
    /// </summary>
    static private UnityEngine.Material GetOpaqueVertexMaterial()
    {
        if (vertexMaterialOpaque != null) return vertexMaterialOpaque;

        return vertexMaterialOpaque = new Material(Shader.Find("DebugHelper/VertexColorOpaque"));
    }

    static private UnityEngine.Material GetTranspVertexMaterial()
    {
        if (vertexMaterialTransp != null) return vertexMaterialTransp;

        return vertexMaterialTransp = new Material(Shader.Find("DebugHelper/VertexColorTransp"));
    }

    /// <summary>
    /// The last argument of DrawGeometry turns the selection rotation 90 degrees about x. Cube is
    /// the only shape that passes false.
    /// </summary>
    static public void DrawPlane(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Plane, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    static public void DrawCube(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cube, position, rotation, size, color, selection, maxSelectionSize, false);
    }

    static public void DrawCylinder(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cylinder, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    static public void DrawCone(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Cone, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    static public void DrawTube(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Tube, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    static public void DrawTorus(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Torus, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Size is the mesh scale on each axis, so the radius is doubled to a diameter. A radius of 0.5
    /// becomes a scale of 1 on every axis, matching the diameter-sized bounds that DrawCollider
    /// passes to the other overload.
    /// </summary>
    static public void DrawSphere(Vector3 position, Quaternion rotation, float radius, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        radius *= 2f;
        DrawGeometry(GeometryCreator.PrimitiveType.Sphere, position, rotation, new Vector3(radius, radius, radius), color, selection, maxSelectionSize, true);
    }

    static public void DrawSphere(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Sphere, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    static public void DrawCapsule(Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection = null, float maxSelectionSize = 2f)
    {
        DrawGeometry(GeometryCreator.PrimitiveType.Capsule, position, rotation, size, color, selection, maxSelectionSize, true);
    }

    /// <summary>
    /// Only sphere and box colliders are drawn, and any other collider type is skipped without a
    /// message. A sphere always uses the identity rotation, while a box uses the rotation from
    /// GetBoxColliderBounds.
    /// </summary>
    static public void DrawCollider(Collider collider, Color color, GameObject selection = null)
    {
        if (collider == null)
        {
            return;
        }

        if (collider is SphereCollider)
        {
            Bounds bounds = DebugHelper.GetSphereColliderBounds((SphereCollider)collider);
            DrawSphere(bounds.center, Quaternion.identity, bounds.size, color, selection);
        }
        else if (collider is BoxCollider)
        {
            Bounds bounds;
            Quaternion rotation;
            GetBoxColliderBounds((BoxCollider)collider, out bounds, out rotation);

            DrawCube(bounds.center, rotation, bounds.size, color, selection);
        }
    }

    static public void DrawExclamation(Vector3 position, Color color, float size = 1f, GameObject selection = null)
    {
        InitIdentityTime();

        DrawSphere(position, Quaternion.identity, size / 5f, color, selection);
        // GetTime is in milliseconds, so dividing by 1000 turns the bar 90 degrees a second; the
        // selection is passed only to the sphere.
        DrawCube(position + new Vector3(0f, size * 0.75f, 0f), Quaternion.Euler(0f, (float)(GetTime() / 1000) * 90, 0f), new Vector3(size / 4f, size, size / 4f), color);
    }

    /// <summary>
    /// A zero vector has no direction for LookRotation, so from equal to to draws nothing.
    /// Otherwise the distance becomes the arrow length.
    /// </summary>
    static public void DrawArrow(Vector3 from, Vector3 to, float thickness, Color color, GameObject selection = null)
    {
        Vector3 direction = to - from;

        if (direction != Vector3.zero)
        {
            DebugHelper.DrawArrow(from, Quaternion.LookRotation(direction, Vector3.up), direction.magnitude, thickness,
                color, selection);
        }
    }

    /// <summary>
    /// The head is 1.5 times the thickness tall and the shaft takes the rest. With length 2 and
    /// thickness 0.2, the head is 0.3 tall, the shaft is 1.7, and the cone starts 1.7 along the
    /// rotated y axis. Only the shaft receives the selection.
    /// </summary>
    static public void DrawArrow(Vector3 position, Quaternion orientation, float length, float thickness, Color color, GameObject selection = null)
    {
        orientation *= Quaternion.Euler(90f, 0f, 0f); // correction, since we need y for height

        Vector3 sizeHead = new Vector3(thickness, thickness * 1.5f, thickness);
        Vector3 sizeCylinder = new Vector3(thickness / 4f, length - sizeHead.y, thickness / 4f);

        DebugHelper.DrawCylinder(position + orientation * new Vector3(0f, 0f, 0f), orientation, sizeCylinder, color, selection);
        DebugHelper.DrawCone(position + orientation * new Vector3(0f, sizeCylinder.y, 0f), orientation, sizeHead, color);
    }

    /// <summary>
    /// Only an alpha of exactly 1 picks the opaque material, so 0.99 already uses the transparent
    /// one. Size becomes the scale of the TRS matrix.
    /// </summary>
    static private void DrawGeometry(GeometryCreator.PrimitiveType type, Vector3 position, Quaternion rotation, Vector3 size, Color color, GameObject selection, float maxSelectionSize, bool selectionHandleUp)
    {
        Material material = color.a == 1f ? GetOpaqueVertexMaterial() : GetTranspVertexMaterial();

        material.color = color;

        if (material != null)
        {
            // Each pass is set before its draw because DrawMeshNow renders with whichever pass was
            // set most recently.
            for (int i = 0; i < material.passCount; i++)
            {
                material.SetPass(i);
                Graphics.DrawMeshNow(GeometryCreator.GetStoredMesh(type), Matrix4x4.TRS(position, rotation, size));
            }
        }

        // The rotation is changed only after drawing, so the turn affects the selection and not
        // the rendered mesh.
        if (selection != null)
        {
            if (selectionHandleUp)
            {
                rotation *= Quaternion.Euler(90f, 0f, 0f);
            }

            MakeSelectable(position, rotation, size, selection, maxSelectionSize);
        }
    }

    private static void MakeSelectable(Vector3 position, Quaternion rotation, Vector3 size, GameObject selection, float maxSelectionSize)
    {
        
    }

    /// <summary>
    /// For collider types other than sphere and box, both out values are still assigned: a
    /// zero-size Bounds at the origin and the identity rotation.
    /// </summary>
    static public void GetColliderBounds(Collider collider, out Bounds bounds, out Quaternion rotation)
    {
        if (collider is SphereCollider)
        {
            bounds = DebugHelper.GetSphereColliderBounds((SphereCollider)collider);
            rotation = Quaternion.identity;
        }
        else if (collider is BoxCollider)
        {
            DebugHelper.GetBoxColliderBounds((BoxCollider)collider, out bounds, out rotation);
        }
        else
        {
            bounds = new Bounds();
            rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Combines the object's transform with the collider's centre offset, so the matrix position is
    /// the collider centre in world space. The rotation is left as identity because a sphere's
    /// bounds do not depend on it.
    /// </summary>
    static public Bounds GetSphereColliderBounds(SphereCollider collider)
    {
        Matrix4x4 localToWorldMatrix = collider.transform.localToWorldMatrix;
        Matrix4x4 localColliderMatrix = Matrix4x4.TRS(collider.center, Quaternion.identity, Vector3.one);

        Matrix4x4 colliderMatrix = localToWorldMatrix * localColliderMatrix;

        Vector3 bounding = colliderMatrix.GetScale();
        Vector3 position = colliderMatrix.GetPosition();

        // The largest axis scale wins, matching how a sphere collider grows under uneven scale.
        // Scale 2 with radius 0.5 gives a diameter of 2.
        float diameter = Mathf.Max(bounding.x, Mathf.Max(bounding.y, bounding.z)) * collider.radius * 2f;

        return new Bounds(position, new Vector3(diameter, diameter, diameter));
    }

    /// <summary>
    /// The twelve edges are two four-corner rings, corners 0 to 3 on the +z face and 4 to 7 on the
    /// -z face, plus four lines joining corner i to corner i+4. A duration of 0 shows the lines for
    /// one frame.
    /// </summary>
    static public void DrawBounds(Bounds bounds, Color color, float duration = 0, bool depthTest = true)
    {
        Vector3[] corners = GetBoundsCorners(bounds);

        Debug.DrawLine(corners[0], corners[1], color, duration, depthTest);
        Debug.DrawLine(corners[1], corners[2], color, duration, depthTest);
        Debug.DrawLine(corners[2], corners[3], color, duration, depthTest);
        Debug.DrawLine(corners[3], corners[0], color, duration, depthTest);

        Debug.DrawLine(corners[4], corners[5], color, duration, depthTest);
        Debug.DrawLine(corners[5], corners[6], color, duration, depthTest);
        Debug.DrawLine(corners[6], corners[7], color, duration, depthTest);
        Debug.DrawLine(corners[7], corners[4], color, duration, depthTest);

        Debug.DrawLine(corners[0], corners[4], color, duration, depthTest);
        Debug.DrawLine(corners[1], corners[5], color, duration, depthTest);
        Debug.DrawLine(corners[2], corners[6], color, duration, depthTest);
        Debug.DrawLine(corners[3], corners[7], color, duration, depthTest);
    }

    /// <summary>
    /// Flips one sign of the extents at a time, so consecutive corners share an edge. Corners 0 to
    /// 3 are (+x,+y), (-x,+y), (-x,-y) and (+x,-y) at +z, and corners 4 to 7 repeat that order at
    /// -z.
    /// </summary>
    static public Vector3[] GetBoundsCorners(Bounds bounds)
    {
        Vector3 center = bounds.center;
        Vector3 extends = bounds.extents;
        Vector3[] corners = new Vector3[8];

        corners[0] = center + extends;
        extends.x = -extends.x;
        corners[1] = center + extends;
        extends.y = -extends.y;
        corners[2] = center + extends;
        extends.x = -extends.x;
        corners[3] = center + extends;

        extends.y = -extends.y;
        extends.z = -extends.z;
        corners[4] = center + extends;
        extends.x = -extends.x;
        corners[5] = center + extends;
        extends.y = -extends.y;
        corners[6] = center + extends;
        extends.x = -extends.x;
        corners[7] = center + extends;

        return corners;
    }

    /// <summary>
    /// GetWorldCorners fills the four world-space corners in order around the rectangle, so joining
    /// consecutive indices and closing from 3 back to 0 outlines it. A null rect draws nothing.
    /// </summary>
    public static void DrawRectTransformCorners(RectTransform rect, Color color, float duration)
    {
        if (rect == null)
        {
            return;
        }

        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);

        Debug.DrawLine(corners[0], corners[1], color, duration);
        Debug.DrawLine(corners[1], corners[2], color, duration);
        Debug.DrawLine(corners[2], corners[3], color, duration);
        Debug.DrawLine(corners[3], corners[0], color, duration);

    }

}
