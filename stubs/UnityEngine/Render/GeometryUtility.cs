// Stand-in for Unity's engine (UnityEngine): GeometryUtility frustum planes and AABB test.
using System;

namespace UnityEngine
{
	public static class GeometryUtility
	{
		/// <summary>Left, right, bottom, top, near, far planes of the camera's view, normals pointing inward.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			float n = camera.nearClipPlane, far = camera.farClipPlane;
			Plane[] planes = new Plane[6];
			if (camera.orthographic)
			{
				float hh = camera.orthographicSize, hw = hh * camera.aspect;
				planes[0] = new Plane(r, p - r * hw);
				planes[1] = new Plane(-r, p + r * hw);
				planes[2] = new Plane(u, p - u * hh);
				planes[3] = new Plane(-u, p + u * hh);
			}
			else
			{
				float hh = (float)Math.Tan(camera.fieldOfView * 0.5 * Math.PI / 180.0), hw = hh * camera.aspect;
				planes[0] = new Plane((r + f * hw).normalized, p);
				planes[1] = new Plane((-r + f * hw).normalized, p);
				planes[2] = new Plane((u + f * hh).normalized, p);
				planes[3] = new Plane((-u + f * hh).normalized, p);
			}
			planes[4] = new Plane(f, p + f * n);
			planes[5] = new Plane(-f, p + f * far);
			return planes;
		}

		/// <summary>False when the box lies wholly behind any plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane plane in planes)
			{
				Vector3 nrm = plane.normal;
				Vector3 far = new Vector3(c.x + (nrm.x >= 0f ? e.x : -e.x), c.y + (nrm.y >= 0f ? e.y : -e.y), c.z + (nrm.z >= 0f ? e.z : -e.z));
				if (Vector3.Dot(nrm, far) + plane.distance < 0f)
					return false;
			}
			return true;
		}
	}
}
