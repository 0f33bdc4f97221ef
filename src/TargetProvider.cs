/*
 * Publishes a target point for TargetFollower. Each frame, a ray from LookAtPivot along Player's
 * forward is cast against the environment layers. Position is placed on that ray at a fraction of
 * the hit distance that swings slowly between 0 and 1 with level time. When the ray hits nothing,
 * Position keeps its last value.
 */
using UnityEngine;

public class TargetProvider : MonoBehaviour 
{
	[SerializeField]
	private Transform Player;	
	[SerializeField]
	private Transform LookAtPivot;
	[SerializeField]
	private LayerMask enviromentLayer;
	[Range(0f, 1f)]
	[SerializeField]
	private float RandomMovementStrength;
	
	public Vector3 Position { get; private set; }
	
	void Update () 
	{
		RaycastHit hit;
		var ray = new Ray(LookAtPivot.transform.position, Player.transform.forward * 999f);
		if(Physics.Raycast(ray, out hit, Mathf.Infinity, enviromentLayer))
		{
			var maxDist = hit.point - LookAtPivot.transform.position;
			// With a strength of 0 the sine stays at 0, which fixes the point halfway. With a
			// strength of 1, one full swing takes 2π × 50, about 314 seconds.
			Position = LookAtPivot.transform.position + maxDist * (1 - ( (Mathf.Sin(Time.timeSinceLevelLoad / 50f * RandomMovementStrength) + 1) / 2 ) ); // between (1 and 0)
			Debug.DrawLine(LookAtPivot.transform.position, Position, Color.yellow);
			DebugHelper.DrawSphere(Position, Quaternion.identity, 10, Color.red);
		}
	}
	
		void OnDrawGizmosSelected ()
	{
		// Only drawn while the object is selected, showing the links between Player, LookAtPivot
		// and this transform.
		Debug.DrawLine(LookAtPivot.position, transform.position, new Color(1.0f, 0.0f, 1.0f, 0.5f));
		Debug.DrawLine(Player.position, LookAtPivot.position, Color.magenta);

		DebugHelper.DrawCone(LookAtPivot.position, Quaternion.LookRotation(LookAtPivot.position - Player.position, Vector3.up), Vector3.one / 2, new Color(1.0f, 0.0f, 1.0f, 0.5f));
		DebugHelper.DrawCone(Player.position, Quaternion.LookRotation(Player.position - LookAtPivot.position, Vector3.up), Vector3.one, Color.magenta);
	}
}
