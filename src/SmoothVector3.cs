using UnityEngine;

/// <summary>
/// A Vector3 that follows a target in a straight line: it speeds up toward the target by
/// accelerationSpeed per second², never moves faster than maxSpeed per second, and near the target its
/// speed is held to the remaining distance times deaccelerateSpeed, so it eases to rest on the target
/// without passing it.
/// </summary>
public class SmoothVector3
{
    /// <summary> Speed gained per second while heading for the target. </summary>
    public float accelerationSpeed;
    /// <summary> Highest speed, in units per second. </summary>
    public float maxSpeed;
    /// <summary> Near the target the speed is at most the remaining distance times this, per second. </summary>
    public float deaccelerateSpeed;

    /// <summary> Remaining distances at or below this count as arrived. </summary>
    private const float SettleDistance = 0.0001f;

    private Vector3 currentValue;
    private Vector3 currentVelocity;

    public SmoothVector3(Vector3 value, float accelerationSpeed, float maxSpeed, float deaccelerateSpeed)
    {
        this.currentValue = value;
        this.accelerationSpeed = accelerationSpeed;
        this.maxSpeed = maxSpeed;
        this.deaccelerateSpeed = deaccelerateSpeed;
    }

    /// <summary>
    /// Advances the value deltaTime seconds toward target and returns it. Only the part of the
    /// velocity that points at the target is kept, so when the target moves sideways or behind, the
    /// value turns straight toward it and speeds up again from that part.
    /// </summary>
    public Vector3 MoveToTarget(Vector3 target, float deltaTime)
    {
        Vector3 difference = target - currentValue;
        float distance = difference.magnitude;
        if (distance <= SettleDistance)
        {
            currentValue = target;
            currentVelocity = Vector3.zero;
            return currentValue;
        }

        Vector3 direction = difference / distance;
        float speed = Mathf.Max(0f, Vector3.Dot(currentVelocity, direction));
        speed = Mathf.Min(speed + accelerationSpeed * deltaTime, Mathf.Min(maxSpeed, distance * deaccelerateSpeed));

        float step = speed * deltaTime;
        if (step >= distance - SettleDistance)
        {
            currentValue = target;
            currentVelocity = Vector3.zero;
        }
        else
        {
            currentValue += direction * step;
            currentVelocity = direction * speed;
        }
        return currentValue;
    }

    /// <summary> Units per second; zero once resting on the target. </summary>
    public Vector3 GetCurrentVelocity()
    {
        return currentVelocity;
    }
}
