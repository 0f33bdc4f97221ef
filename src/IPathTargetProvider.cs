using UnityEngine;

/// <summary>
/// Gives MoveToTarget the point to walk toward, e.g. along a nav mesh or a spline.
/// </summary>
public interface IPathTargetProvider
{
    PathTargetProviderType Type { get; }

    /// <summary>
    /// The point to move toward, from the averaged position and forward, the current speed
    /// (motion speed times animation speed) and the averaged velocity.
    /// </summary>
    Vector3 GetMoveToPosition(Vector3 currentPosition, Vector3 currentForward, float currentAnimationSpeed, float currentVelocity);

    /// <summary> True when the path is finished and the walker should idle. </summary>
    bool CheckEndOfState();
}
