using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Unit meshes for DebugHelper's shapes, y up: Plane is a 1x1 quad on XZ facing up; Cube and Sphere
/// are 1 across and centred; Cylinder, Cone and Tube are 1 across and 1 tall, standing on the origin
/// (the Cone's tip at y = 1, the Tube hollow with an inner diameter of 0.8); Torus is 1 across and
/// 0.25 thick, centred; Capsule is 1 across and 2 tall, centred. Front faces wind clockwise.
/// </summary>
public static class GeometryCreator
{
    public enum PrimitiveType
    {
        Plane,
        Cube,
        Cylinder,
        Cone,
        Tube,
        Torus,
        Sphere,
        Capsule
    }

    /// <summary> Steps around the y axis for round shapes. </summary>
    private const int Segments = 24;
    /// <summary> Steps along the profile of a sphere, capsule or torus cross-section. </summary>
    private const int Rings = 12;

    private static readonly Dictionary<PrimitiveType, Mesh> storedMeshes = new Dictionary<PrimitiveType, Mesh>();

    /// <summary> The unit mesh of type, built on first request and reused afterwards. </summary>
    public static Mesh GetStoredMesh(PrimitiveType type)
    {
        Mesh mesh;
        if (storedMeshes.TryGetValue(type, out mesh) && mesh != null)
        {
            return mesh;
        }

        mesh = CreateMesh(type);
        mesh.name = "GeometryCreator " + type;
        storedMeshes[type] = mesh;
        return mesh;
    }

    private static Mesh CreateMesh(PrimitiveType type)
    {
        switch (type)
        {
            case PrimitiveType.Plane:
                return CreateBox(true);
            case PrimitiveType.Cube:
                return CreateBox(false);
            case PrimitiveType.Cylinder:
                return Lathe(Flat(0f, 0f, 0.5f, 0f), Flat(0.5f, 0f, 0.5f, 1f), Flat(0.5f, 1f, 0f, 1f));
            case PrimitiveType.Cone:
                return Lathe(Flat(0f, 0f, 0.5f, 0f), Flat(0.5f, 0f, 0f, 1f));
            case PrimitiveType.Tube:
                return Lathe(Flat(0.5f, 0f, 0.5f, 1f), Flat(0.5f, 1f, 0.4f, 1f), Flat(0.4f, 1f, 0.4f, 0f), Flat(0.4f, 0f, 0.5f, 0f));
            case PrimitiveType.Torus:
                return Lathe(Circle(0.375f, 0.125f));
            case PrimitiveType.Sphere:
                return Lathe(Round(0f));
            default:
                return Lathe(Round(0.5f));
        }
    }

    /// <summary>
    /// A cube of six quads, or only its top quad moved down to y = 0 for the plane.
    /// </summary>
    private static Mesh CreateBox(bool planeOnly)
    {
        // Each face: its normal n and the two half-edges u, v spanning it, with Cross(v, u) = n so
        // the quad below winds clockwise seen from outside.
        Vector3[][] faces =
        {
            new[] { Vector3.up, Vector3.right, Vector3.forward },
            new[] { Vector3.down, Vector3.forward, Vector3.right },
            new[] { Vector3.right, Vector3.forward, Vector3.up },
            new[] { Vector3.left, Vector3.up, Vector3.forward },
            new[] { Vector3.forward, Vector3.up, Vector3.right },
            new[] { Vector3.back, Vector3.right, Vector3.up },
        };

        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        int faceCount = planeOnly ? 1 : faces.Length;
        for (int i = 0; i < faceCount; i++)
        {
            Vector3 n = faces[i][0];
            Vector3 u = faces[i][1] * 0.5f;
            Vector3 v = faces[i][2] * 0.5f;
            Vector3 center = planeOnly ? Vector3.zero : n * 0.5f;

            int start = vertices.Count;
            vertices.Add(center - u - v);
            vertices.Add(center - u + v);
            vertices.Add(center + u + v);
            vertices.Add(center + u - v);
            for (int k = 0; k < 4; k++)
            {
                normals.Add(n);
            }
            triangles.AddRange(new[] { start, start + 1, start + 2, start, start + 2, start + 3 });
        }
        return Build(vertices, normals, triangles);
    }

    /// <summary>
    /// Turns profile lines around the y axis. Each point is (radius, height, normal radius, normal
    /// height); consecutive points of a line are joined. A line is walked so that its outside lies
    /// to the right, e.g. upward for an outer wall, outward from the axis for a bottom cap.
    /// </summary>
    private static Mesh Lathe(params Vector4[][] lines)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<int> triangles = new List<int>();
        foreach (Vector4[] line in lines)
        {
            int start = vertices.Count;
            foreach (Vector4 point in line)
            {
                for (int s = 0; s <= Segments; s++)
                {
                    float angle = 2f * Mathf.PI * s / Segments;
                    float cos = Mathf.Cos(angle);
                    float sin = Mathf.Sin(angle);
                    vertices.Add(new Vector3(point.x * cos, point.y, point.x * sin));
                    normals.Add(new Vector3(point.z * cos, point.w, point.z * sin).normalized);
                }
            }
            for (int k = 0; k + 1 < line.Length; k++)
            {
                for (int s = 0; s < Segments; s++)
                {
                    int a = start + k * (Segments + 1) + s;
                    int b = a + 1;
                    int c = a + Segments + 1;
                    int d = c + 1;
                    triangles.AddRange(new[] { a, c, b, c, d, b });
                }
            }
        }
        return Build(vertices, normals, triangles);
    }

    /// <summary> A straight profile line from (r0, y0) to (r1, y1), its normal to the right. </summary>
    private static Vector4[] Flat(float r0, float y0, float r1, float y1)
    {
        Vector2 normal = new Vector2(y1 - y0, r0 - r1).normalized;
        return new[] { new Vector4(r0, y0, normal.x, normal.y), new Vector4(r1, y1, normal.x, normal.y) };
    }

    /// <summary>
    /// A half circle of radius 0.5 from the bottom pole to the top one; with halfLength above 0 its
    /// lower and upper halves sit that far below and above the centre (a capsule).
    /// </summary>
    private static Vector4[] Round(float halfLength)
    {
        List<Vector4> points = new List<Vector4>();
        for (int i = 0; i <= Rings; i++)
        {
            float angle = Mathf.PI * ((float)i / Rings - 0.5f);
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            if (i * 2 == Rings && halfLength > 0f)
            {
                points.Add(new Vector4(0.5f * cos, -halfLength, cos, sin));
            }
            points.Add(new Vector4(0.5f * cos, 0.5f * sin + (i * 2 < Rings ? -halfLength : halfLength), cos, sin));
        }
        return points.ToArray();
    }

    /// <summary> A full circle of radius tube around the point at distance radius from the axis. </summary>
    private static Vector4[] Circle(float radius, float tube)
    {
        Vector4[] points = new Vector4[Rings + 1];
        for (int i = 0; i <= Rings; i++)
        {
            float angle = 2f * Mathf.PI * i / Rings;
            float cos = Mathf.Cos(angle);
            float sin = Mathf.Sin(angle);
            points[i] = new Vector4(radius + tube * cos, tube * sin, cos, sin);
        }
        return points;
    }

    private static Mesh Build(List<Vector3> vertices, List<Vector3> normals, List<int> triangles)
    {
        Mesh mesh = new Mesh();
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.triangles = triangles.ToArray();
        mesh.RecalculateBounds();
        return mesh;
    }
}
