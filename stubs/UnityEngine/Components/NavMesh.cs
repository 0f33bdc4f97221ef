// Stand-in for Unity's engine (UnityEngine): NavMesh (everything walkable) and NavMeshAgent.
using System;

namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position;
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		/// <summary>
		/// Always true with the point unchanged, while Unity returns false when no mesh lies within
		/// maxDistance.
		/// </summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition };
			return true;
		}
	}

	// Moves its transform straight toward the destination at speed, facing the way it moves.
	public sealed class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float stoppingDistance;
		public float acceleration = 8f;
		public float radius = 0.5f;
		public float baseOffset;

		Vector3 target;
		bool hasPath;
		Vector3 currentVelocity;

		public Vector3 destination { get { return target; } }
		public Vector3 velocity { get { return currentVelocity; } }

		public bool SetDestination(Vector3 target)
		{
			this.target = target;
			hasPath = true;
			return true;
		}

		/// <summary>
		/// Ignores acceleration and baseOffset: the agent moves at full speed in a straight line
		/// from the first frame.
		/// </summary>
		void Update()
		{
			currentVelocity = Vector3.zero;
			float dt = Time.deltaTime;
			if (!hasPath || dt <= 0f) return;
			Vector3 pos = transform.position;
			Vector3 to = target - pos;
			float dist = to.magnitude;
			if (dist <= stoppingDistance) return;
			Vector3 dir = to / dist;
			Vector3 next;
			if (speed * dt >= dist - stoppingDistance)
				next = stoppingDistance > 0f ? target - dir * (stoppingDistance * 0.999f) : target;
			else
				next = pos + dir * (speed * dt);
			transform.position = next;
			currentVelocity = (next - pos) / dt;
			Vector3 flat = new Vector3(dir.x, 0f, dir.z);
			if (flat.sqrMagnitude > 1e-8f) transform.rotation = Quaternion.LookRotation(flat);
		}

		void OnDisable()
		{
			hasPath = false;
			currentVelocity = Vector3.zero;
		}
	}
}
