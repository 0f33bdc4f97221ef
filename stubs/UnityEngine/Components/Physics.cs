// Stand-in for Unity's engine (UnityEngine): physics queries and trigger messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		internal Collider hitCollider;

		public Collider collider { get { return hitCollider; } }
		public Transform transform { get { return hitCollider != null ? hitCollider.transform : null; } }
	}

	public static class Physics
	{
		const int DefaultRaycastLayers = ~(1 << 2);
		const int AllLayers = ~0;

		// Overlapping pairs of last frame, keyed by the two instance ids.
		static Dictionary<long, Collider[]> triggerPairs = new Dictionary<long, Collider[]>();

		internal static void ResetState() { triggerPairs = new Dictionary<long, Collider[]>(); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, 0f, maxDistance, layerMask), out hitInfo);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			return Cast(origin, direction, 0f, maxDistance, layerMask).Count > 0;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, 0f, maxDistance, layerMask).ToArray();
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Nearest(Cast(origin, direction, radius, maxDistance, layerMask), out hitInfo);
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray.origin, radius, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			var found = new List<Collider>();
			foreach (Collider c in Live(layerMask))
			{
				var s = c as SphereCollider;
				if (s != null ? Vector3.Distance(s.WorldCenter, position) <= s.WorldRadius + radius : BoxDistance(c, position) <= radius)
					found.Add(c);
			}
			return found.ToArray();
		}

		// Enabled colliders with a shape on active GameObjects of the scenes, filtered by layer.
		static List<Collider> Live(int layerMask)
		{
			var live = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
			{
				// Only box and sphere colliders take part, while Unity's queries and triggers also
				// cover capsules, meshes and other shapes.
				if (!c.enabled || !(c is BoxCollider || c is SphereCollider)) continue;
				if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
				live.Add(c);
			}
			return live;
		}

		static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			if (hits.Count == 0) return false;
			hitInfo = hits[0];
			foreach (RaycastHit h in hits)
				if (h.distance < hitInfo.distance) hitInfo = h;
			return true;
		}

		// Sweeps a sphere of the given radius (0: a ray). Like Unity, shapes the sweep starts inside are not hit.
		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f) return hits;
			foreach (Collider c in Live(layerMask))
			{
				float t;
				Vector3 point, normal;
				bool hit = c is SphereCollider s ? SweepSphere(s, origin, dir, radius, out t, out point, out normal)
					: SweepBox(c, origin, dir, radius, out t, out point, out normal);
				if (hit && t <= maxDistance)
					hits.Add(new RaycastHit { point = point, normal = normal, distance = t, hitCollider = c });
			}
			return hits;
		}

		static bool SweepSphere(SphereCollider s, Vector3 origin, Vector3 dir, float radius, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			Vector3 c = s.WorldCenter;
			float r = s.WorldRadius, R = r + radius;
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - R * R;
			if (q < 0f) return false;
			float disc = b * b - q;
			if (disc < 0f) return false;
			t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) return false;
			normal = (origin + dir * t - c).normalized;
			point = c + normal * r;
			return true;
		}

		/// <summary>
		/// Tests the world axis-aligned box, so a rotated box is hit on its enclosing box rather
		/// than on its own faces as in Unity. For a sphere sweep that box grows by radius on every
		/// side, so its edges and corners act square, not rounded.
		/// </summary>
		static bool SweepBox(Collider box, Vector3 origin, Vector3 dir, float radius, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			Vector3 min, max;
			box.GetWorldBox(out min, out max);
			float tNear = float.NegativeInfinity, tFar = float.PositiveInfinity;
			int axis = 0;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float o = origin[i], d = dir[i], lo = min[i] - radius, hi = max[i] + radius;
				if (Math.Abs(d) < 1e-9f)
				{
					if (o < lo || o > hi) return false;
					continue;
				}
				float t1 = (lo - o) / d, t2 = (hi - o) / d, s = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
				if (t1 > tNear) { tNear = t1; axis = i; sign = s; }
				if (t2 < tFar) tFar = t2;
			}
			if (tNear > tFar || tNear < 0f) return false;
			t = tNear;
			Vector3 n = Vector3.zero;
			n[axis] = sign;
			normal = n;
			Vector3 at = origin + dir * t;
			point = new Vector3(Mathf.Clamp(at.x, min.x, max.x), Mathf.Clamp(at.y, min.y, max.y), Mathf.Clamp(at.z, min.z, max.z));
			return true;
		}

		static float BoxDistance(Collider box, Vector3 p)
		{
			Vector3 min, max;
			box.GetWorldBox(out min, out max);
			Vector3 q = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
			return Vector3.Distance(p, q);
		}

		static bool Overlap(Collider a, Collider b)
		{
			var sa = a as SphereCollider;
			var sb = b as SphereCollider;
			if (sa != null && sb != null) return Vector3.Distance(sa.WorldCenter, sb.WorldCenter) <= sa.WorldRadius + sb.WorldRadius;
			if (sa != null) return BoxDistance(b, sa.WorldCenter) <= sa.WorldRadius;
			if (sb != null) return BoxDistance(a, sb.WorldCenter) <= sb.WorldRadius;
			Vector3 amin, amax, bmin, bmax;
			a.GetWorldBox(out amin, out amax);
			b.GetWorldBox(out bmin, out bmax);
			// Two boxes are compared by their enclosing world boxes, so rotated boxes can count as
			// touching where Unity's would not.
			return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
		}

		// Called once a frame by the core: OnTriggerEnter/Stay/Exit to both sides of each pair with a trigger.
		internal static void SimulateTriggers()
		{
			List<Collider> live = Live(AllLayers);
			var current = new Dictionary<long, Collider[]>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					// No Rigidbody is needed here, unlike Unity, which sends trigger messages only
					// when one of the pair has a Rigidbody.
					if (!(a.isTrigger || b.isTrigger) || a.gameObject == b.gameObject || !Overlap(a, b)) continue;
					if (a.GetInstanceID() > b.GetInstanceID()) { Collider tmp = a; a = b; b = tmp; }
					current[((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID()] = new[] { a, b };
				}
			Dictionary<long, Collider[]> previous = triggerPairs;
			triggerPairs = current;
			foreach (KeyValuePair<long, Collider[]> pair in previous)
				if (!current.ContainsKey(pair.Key)) Send("OnTriggerExit", pair.Value[0], pair.Value[1]);
			foreach (KeyValuePair<long, Collider[]> pair in current)
				Send(previous.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter", pair.Value[0], pair.Value[1]);
		}

		static void Send(string message, Collider a, Collider b)
		{
			if (a != null) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
			if (b != null) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
		}
	}
}
