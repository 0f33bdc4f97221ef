using UnityEngine;

/// <summary>
/// A float that follows a target: it speeds up toward the target by accelerationSpeed per second²,
/// never moves faster than maxSpeed per second, and near the target its speed is held to the
/// remaining distance times deaccelerateSpeed, so it eases to rest on the target without passing it.
/// </summary>
public class SmoothFloat
{
    /// <summary> Speed gained per second while heading for the target. </summary>
    public float accelerationSpeed;
    /// <summary> Highest speed, in units per second. </summary>
    public float maxSpeed;
    /// <summary> Near the target the speed is at most the remaining distance times this, per second. </summary>
    public float deaccelerateSpeed;

    /// <summary> Remaining distances at or below this count as arrived. </summary>
    private const float SettleDistance = 0.0001f;

    private float currentValue;
    private float currentVelocity;

    /// <summary>
    /// Starts at rest on value, with acceleration, top speed and deceleration of 10, which brings a
    /// change of 0.5 (an alpha, say) to within 1% of its target in about 0.6 seconds.
    /// </summary>
    public SmoothFloat(float value) : this(value, 10f, 10f, 10f)
    {
    }

    public SmoothFloat(float value, float accelerationSpeed, float maxSpeed, float deaccelerateSpeed)
    {
        this.currentValue = value;
        this.accelerationSpeed = accelerationSpeed;
        this.maxSpeed = maxSpeed;
        this.deaccelerateSpeed = deaccelerateSpeed;
    }

    /// <summary>
    /// Advances the value deltaTime seconds toward target and returns it. Only the part of the
    /// velocity that points at the target is kept, so a target that jumps to the other side makes the
    /// value start again from rest.
    /// </summary>
    public float MoveToTarget(float target, float deltaTime)
    {
        float distance = Mathf.Abs(target - currentValue);
        if (distance <= SettleDistance)
        {
            currentValue = target;
            currentVelocity = 0f;
            return currentValue;
        }

        float direction = target > currentValue ? 1f : -1f;
        float speed = Mathf.Max(0f, currentVelocity * direction);
        speed = Mathf.Min(speed + accelerationSpeed * deltaTime, Mathf.Min(maxSpeed, distance * deaccelerateSpeed));

        float step = speed * deltaTime;
        if (step >= distance - SettleDistance)
        {
            currentValue = target;
            currentVelocity = 0f;
        }
        else
        {
            currentValue += direction * step;
            currentVelocity = direction * speed;
        }
        return currentValue;
    }
}
