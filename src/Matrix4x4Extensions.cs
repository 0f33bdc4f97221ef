using UnityEngine;

public static class Matrix4x4Extensions
{
    /// <summary> The translation of the matrix: its fourth column. </summary>
    public static Vector3 GetPosition(this Matrix4x4 matrix)
    {
        return new Vector3(matrix.m03, matrix.m13, matrix.m23);
    }

    /// <summary> The scale of the matrix: the lengths of its first three columns. </summary>
    public static Vector3 GetScale(this Matrix4x4 matrix)
    {
        return new Vector3(
            new Vector3(matrix.m00, matrix.m10, matrix.m20).magnitude,
            new Vector3(matrix.m01, matrix.m11, matrix.m21).magnitude,
            new Vector3(matrix.m02, matrix.m12, matrix.m22).magnitude);
    }
}
