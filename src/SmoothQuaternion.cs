using UnityEngine;

/// <summary>
/// A rotation that follows a target rotation along the shortest arc: its turn rate grows by
/// accelerationSpeed degrees per second², never exceeds maxSpeed degrees per second, and near the
/// target it is held to the remaining angle times deaccelerateSpeed, so it eases to rest on the
/// target without passing it.
/// </summary>
public class SmoothQuaternion
{
    /// <summary> Turn rate gained per second, in degrees per second². </summary>
    public float accelerationSpeed;
    /// <summary> Highest turn rate, in degrees per second. </summary>
    public float maxSpeed;
    /// <summary> Near the target the turn rate is at most the remaining angle times this, per second. </summary>
    public float deaccelerateSpeed;

    /// <summary> Remaining angles (degrees) at or below this count as arrived. </summary>
    private const float SettleAngle = 0.01f;

    private Quaternion currentValue;
    private float currentSpeed;

    public SmoothQuaternion(Quaternion value, float accelerationSpeed, float maxSpeed, float deaccelerateSpeed)
    {
        this.currentValue = value;
        this.accelerationSpeed = accelerationSpeed;
        this.maxSpeed = maxSpeed;
        this.deaccelerateSpeed = deaccelerateSpeed;
    }

    /// <summary>
    /// Turns the rotation deltaTime seconds toward target and returns it. The turn rate carries over
    /// from frame to frame even when the target changes.
    /// </summary>
    public Quaternion MoveToTarget(Quaternion target, float deltaTime)
    {
        float angle = AngleBetween(currentValue, target);
        if (angle <= SettleAngle)
        {
            currentValue = target;
            currentSpeed = 0f;
            return currentValue;
        }

        currentSpeed = Mathf.Min(currentSpeed + accelerationSpeed * deltaTime, Mathf.Min(maxSpeed, angle * deaccelerateSpeed));

        float step = currentSpeed * deltaTime;
        if (step >= angle - SettleAngle)
        {
            currentValue = target;
            currentSpeed = 0f;
        }
        else
        {
            currentValue = Quaternion.Slerp(currentValue, target, step / angle);
        }
        return currentValue;
    }

    /// <summary>
    /// Degrees between two rotations, exact also for small angles, which Quaternion.Angle reads as 0
    /// below about 0.16 degrees (so the rest would be jumped in one frame).
    /// </summary>
    private static float AngleBetween(Quaternion a, Quaternion b)
    {
        Quaternion d = Quaternion.Inverse(a) * b;
        return 2f * Mathf.Atan2(Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z), Mathf.Abs(d.w)) * Mathf.Rad2Deg;
    }

    /// <summary> Puts the rotation somewhere else; the turn rate is kept. </summary>
    public void SetCurrentValue(Quaternion value)
    {
        currentValue = value;
    }
}
