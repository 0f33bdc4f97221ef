/// <summary>
/// Quadratic easing: t is the elapsed time, b the start value, c the change and d the duration, so
/// t = 0 gives b and t = d gives b + c.
/// </summary>
public static class MathHelper
{
    /// <summary> Starts slowly and speeds up: with b = 0, c = 1, d = 1, t = 0.5 gives 0.25. </summary>
    public static float EaseInQ(float t, float b, float c, float d)
    {
        t /= d;
        return c * t * t + b;
    }

    /// <summary> Starts quickly and slows down: with b = 0, c = 1, d = 1, t = 0.5 gives 0.75. </summary>
    public static float EaseOutQ(float t, float b, float c, float d)
    {
        t /= d;
        return -c * t * (t - 2f) + b;
    }

    /// <summary> Eases in over the first half and out over the second: t = 0.25 of 1 gives 0.125. </summary>
    public static float EaseInOutQ(float t, float b, float c, float d)
    {
        t /= d / 2f;
        if (t < 1f)
        {
            return c / 2f * t * t + b;
        }
        t -= 1f;
        return -c / 2f * (t * (t - 2f) - 1f) + b;
    }
}
