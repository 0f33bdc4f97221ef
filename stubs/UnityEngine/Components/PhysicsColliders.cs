// Stand-in for Unity's engine (UnityEngine): colliders and the Collision holder.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		// World axis-aligned box of the shape; false for a shapeless collider.
		internal virtual bool GetWorldBox(out Vector3 min, out Vector3 max) { min = max = Vector3.zero; return false; }

		public Bounds bounds
		{
			// Ignores enabled and the object's active state, while Unity's bounds are empty for a
			// disabled collider or an inactive object.
			get
			{
				Vector3 min, max;
				if (!GetWorldBox(out min, out max)) return new Bounds(transform.position, Vector3.zero);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// <summary>
		/// Enclosing box of the eight turned corners, which the physics queries here use in place
		/// of Unity's oriented box.
		/// </summary>
		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			max = -min;
			Vector3 half = size * 0.5f;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
				Vector3 p = transform.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }

		internal float WorldRadius
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			}
		}

		internal override bool GetWorldBox(out Vector3 min, out Vector3 max)
		{
			Vector3 c = WorldCenter;
			float r = WorldRadius;
			min = c - new Vector3(r, r, r);
			max = c + new Vector3(r, r, r);
			return true;
		}
	}

	// Collisions are not simulated: the host builds one and sends it with SendMessage.
	public class Collision
	{
		public Collision(Collider collider) { this.collider = collider; }

		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}
}
