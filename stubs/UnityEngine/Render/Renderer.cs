// Stand-in for Unity's engine (UnityEngine): Renderer, MeshRenderer, SkinnedMeshRenderer, MeshFilter, Mesh.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;

		private Material[] mats = new Material[0];
		// The copies each renderer made through .material(s); kept outside the fields so a renderer
		// made by Instantiate makes its own copies, as in Unity.
		private static readonly ConditionalWeakTable<Renderer, Material[]> copiesMade = new ConditionalWeakTable<Renderer, Material[]>();

		protected Renderer() { }

		public Material sharedMaterial
		{
			get { return mats.Length > 0 ? mats[0] : null; }
			set { Material[] m = (Material[])(mats.Length > 0 ? mats.Clone() : new Material[1]); m[0] = value; mats = m; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])mats.Clone(); }
			set { mats = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		/// <summary>This renderer's own copy of its first material, made on first access.</summary>
		public Material material
		{
			get { return mats.Length > 0 ? Instance(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				Material[] result = new Material[mats.Length];
				for (int i = 0; i < mats.Length; i++) result[i] = Instance(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		private Material Instance(int i)
		{
			Material[] copies;
			copiesMade.TryGetValue(this, out copies);
			if (mats[i] == null) return null;
			if (copies != null && i < copies.Length && copies[i] == mats[i]) return mats[i];
			Material copy = new Material(mats[i]);
			copy.name = mats[i].name + " (Instance)";
			Material[] m = (Material[])mats.Clone();
			m[i] = copy;
			mats = m;
			Material[] c = new Material[mats.Length];
			if (copies != null) Array.Copy(copies, c, Math.Min(copies.Length, c.Length));
			c[i] = copy;
			copiesMade.AddOrUpdate(this, c);
			return copy;
		}

		/// <summary>World bounds of the mesh drawn, else a unit box around the position scaled by lossyScale.</summary>
		public Bounds bounds
		{
			get
			{
				Mesh mesh = null;
				SkinnedMeshRenderer skinned = this as SkinnedMeshRenderer;
				if (skinned != null) mesh = skinned.sharedMesh;
				else
				{
					MeshFilter filter = GetComponent<MeshFilter>();
					if (filter != null) mesh = filter.sharedMesh;
				}
				if (mesh == null)
				{
					Vector3 s = transform.lossyScale;
					return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
				}
				Bounds local = mesh.bounds;
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
				Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
				for (int i = 0; i < 8; i++)
				{
					Vector3 e = local.extents;
					Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					Vector3 w = transform.TransformPoint(corner);
					min = BoundsMath.MinOf(min, w);
					max = BoundsMath.MaxOf(max, w);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		/// <summary>Enabled, active, and inside the frustum of an enabled camera that draws its layer.</summary>
		public bool isVisible
		{
			get
			{
				// Worked out at each read from camera frustums alone; Unity reports whether the
				// renderer was actually rendered, so shadow casting or an editor scene view can
				// also make it true.
				if (!enabled || !gameObject.activeInHierarchy) return false;
				Bounds b = bounds;
				foreach (Camera cam in Object.FindObjectsOfType<Camera>())
				{
					if (!cam.enabled || (cam.cullingMask & (1 << gameObject.layer)) == 0) continue;
					if (GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam), b)) return true;
				}
				return false;
			}
		}
	}

	internal static class BoundsMath
	{
		internal static Vector3 MinOf(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		internal static Vector3 MaxOf(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
	}

	public class MeshRenderer : Renderer
	{
		protected MeshRenderer() { }
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }

		protected SkinnedMeshRenderer() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		protected MeshFilter() { }
	}

	public class Mesh : Object
	{
		private Vector3[] verts = new Vector3[0];
		private Vector3[] norms = new Vector3[0];
		private int[] tris = new int[0];

		public Mesh() { }

		public Bounds bounds { get; set; }

		public Vector3[] vertices
		{
			get { return (Vector3[])verts.Clone(); }
			set { verts = (Vector3[])value.Clone(); }
		}

		public Vector3[] normals
		{
			get { return (Vector3[])norms.Clone(); }
			set { norms = (Vector3[])value.Clone(); }
		}

		/// <summary>Setting the triangles recalculates the bounds, as in Unity.</summary>
		public int[] triangles
		{
			get { return (int[])tris.Clone(); }
			set { tris = (int[])value.Clone(); RecalculateBounds(); }
		}

		public void RecalculateBounds()
		{
			if (verts.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = verts[0], max = verts[0];
			foreach (Vector3 v in verts)
			{
				min = BoundsMath.MinOf(min, v);
				max = BoundsMath.MaxOf(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

	}
}
