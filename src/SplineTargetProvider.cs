/*
 * Supplies a target point on a Spline ahead of the closest point to the mover, or behind it when
 * reversed, with a lead that grows with speed. CheckEndOfState reports whether the last
 * GetMoveToPosition call was clamped at the spline's end.
 */
using UnityEngine;

public class SplineTargetProvider : MonoBehaviour, IPathTargetProvider 
{
	public PathTargetProviderType Type { get { return PathTargetProviderType.spline; } }
	
	public bool reversed = false;
	
	public int iterations = 5;
	public float followDistSpeedFactor = 10;

	public Spline spline;
	
	private bool maxReached;
	
	
	public Vector3 GetMoveToPosition(Vector3 currentPosition, Vector3 currentForward, float currentAnimationSpeed, float currentVelocity)
	{
		if(spline == null)
			return Vector3.zero;

		var splineLength 		= spline.Length;
		var closestPointParam 	= spline.GetClosestPointParam(currentPosition, iterations);
		// The lead distance is converted to a parameter step. Speed 1, factor 10 and a length of
		// 200 give 0.05.
		var distOnSpline 		= currentAnimationSpeed*followDistSpeedFactor / splineLength;
		var targetOnPathParam 	= Mathf.Clamp01(closestPointParam + (reversed ? -distOnSpline : distOnSpline));
		// Set only here, so it describes the previous call until GetMoveToPosition runs again.
		maxReached 				= targetOnPathParam == (reversed? 0 : 1);
		
		var closestPointOnSpline = spline.GetPositionOnSpline(closestPointParam);
		var targetPointOnSpline = spline.GetPositionOnSpline(targetOnPathParam);

		Debug.DrawRay(currentPosition, currentForward*currentAnimationSpeed*followDistSpeedFactor, Color.green);
		Debug.DrawLine(currentPosition, closestPointOnSpline, Color.yellow);
		Debug.DrawLine(closestPointOnSpline, targetPointOnSpline, Color.red);

		return targetPointOnSpline;
	}
	
	public bool CheckEndOfState ()
	{
		return maxReached;
	}
}
