/*
 * Supplies MoveToTarget with a point to chase. A NavMeshAgent on a separate GameObject created at
 * runtime walks toward a destination set by SetTargetPosition. GetMoveToPosition returns the
 * agent's position after leashing the agent within a speed-dependent radius of this object. The
 * agent's speed is tied to the measured velocity, and CheckEndOfState reports the end once the
 * agent has nearly stopped.
 */
using UnityEngine;

/// <summary>
/// The NavMeshAgent is used as a virtual target which the dinosaur will try to catch up with.
/// Its position can either be set directly or found by sampling the navmesh.
/// </summary>

public class NavMeshTargetProvider : MonoBehaviour, IPathTargetProvider 
{	
	public PathTargetProviderType Type { get { return PathTargetProviderType.navMesh; } }
	
	public float agentRadius = 2.5f;
	public float agentBaseOffset = 0;
	public float navAgentMinDist = 10;
	public float followDistSpeedFactor = 0;
	
	public float navMeshSampleDistance = 25;
	public bool navMeshTargetSameLevel = true;
	
	private Transform myTransform;
	private Transform navAgentTrans; 
	private NavMeshAgent navAgent;
	private Vector3 navAgentTarget;
	
	
	void Awake()
	{
		myTransform = transform;
		var navAgentGO = new GameObject(gameObject.name + "_NavAgent");
		navAgent = navAgentGO.AddComponent<NavMeshAgent>();
		navAgent.baseOffset = agentBaseOffset;
		// The very high acceleration lets the agent reach its set speed almost at once.
		navAgent.acceleration = 10000;
		navAgentTrans = navAgent.transform;
		navAgentTrans.position = myTransform.position;
	}
	
	void OnDestroy()
	{
		// The agent's own GameObject goes with its creature.
		if(navAgent != null)
			Destroy(navAgent.gameObject);
	}
	
	
	public bool SetTargetPosition(Vector3 targetPosition)
	{
		// With navMeshTargetSameLevel set, the target height is replaced by this object's height
		// before sampling.
		if(navMeshTargetSameLevel)
			targetPosition.y = myTransform.position.y;
		
		NavMeshHit navMeshHit;
		if(NavMesh.SamplePosition(targetPosition, out navMeshHit, navMeshSampleDistance, NavMesh.AllAreas))
		{
			navAgentTarget = navMeshHit.position;
			// Before the path request, the agent is teleported navAgentMinDist units from this
			// object toward the target.
			navAgentTrans.position = myTransform.position + (targetPosition - myTransform.position).normalized * navAgentMinDist;
			navAgent.SetDestination(navAgentTarget);
			return true;
		}
		return false;
	}
	
	public Vector3 GetMoveToPosition (Vector3 currentPosition, Vector3 currentForward, float currentAnimationSpeed, float currentVelocity)
	{
		if(navAgentTrans == null)
			return myTransform.position;
		
		navAgent.radius = agentRadius;
		
		var dinoPos = myTransform.position;
		var navAgentPos = navAgentTrans.position;
		
		var distToNavAgent = navAgentPos - dinoPos;
		var distToNavAgentDir = distToNavAgent.normalized;
		
		// With the default factor of 0, the leash radius is just navAgentMinDist.
		var speedBasedMinRadius = navAgentMinDist + currentAnimationSpeed*followDistSpeedFactor;
		var distanceSqr = distToNavAgent.sqrMagnitude;
		
		// Example: with a radius of 10 and the agent 14 units away, the agent is pulled back to 10
		// units along the same direction and given half the velocity, so it waits for the
		// follower.
		if(distanceSqr > Mathf.Pow(speedBasedMinRadius, 2))
		{
			navAgentTrans.position = dinoPos + distToNavAgentDir * speedBasedMinRadius;
			
			if(!float.IsNaN(currentVelocity) && !float.IsInfinity(currentVelocity))
				navAgent.speed = currentVelocity/2f;
		}
		else
		{
			if(!float.IsNaN(currentVelocity) && !float.IsInfinity(currentVelocity))
				navAgent.speed = currentVelocity;
		}
		
		return navAgentTrans.position;
	}
	
	public bool CheckEndOfState()
	{
		// An agent with a speed of 0 never reports the end, because a magnitude cannot be below 0.
		return navAgent != null && navAgent.velocity.magnitude < navAgent.speed*0.25f;
	}
}
