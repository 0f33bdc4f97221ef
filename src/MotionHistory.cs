/*
 * Keeps a time-ordered list of position and forward samples and derives averaged motion from it.
 * Every query first drops samples older than timespan divided by speed. GetAverageMotion averages
 * the positions. For forward it averages either the stored forwards or the normalized step
 * directions inside a shorter window. GetAverageVelocity divides the displacement across its
 * window by the elapsed sample time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// MotionHistoryData struct
/// </summary>
public struct MotionHistoryData
{
    public float time;
    public Vector3 position;
    public Vector3 forward;

    public MotionHistoryData(Vector3 position, Vector3 forward)
    {
        // Unscaled real time, so every window is measured in real seconds regardless of
        // Time.timeScale.
        this.time = Time.realtimeSinceStartup;

        this.position = position;
        this.forward = forward;
    }
}

/// <summary>
/// MotionHistory class
/// </summary>
public class MotionHistory
{
    ///
    /// Class attributes
    /// 
    private float timespan;
    /// <summary>
    /// Oldest first, because Add appends; CleanHistory depends on this order to stop at the first
    /// recent sample.
    /// </summary>
    private List<MotionHistoryData> history = new List<MotionHistoryData>();
    /// <summary>
    /// Divides every window length, e.g. a timespan of 1 with speed 2 keeps only the last 0.5
    /// seconds.
    /// </summary>
    public float speed = 1;


    ///
    /// Class constructor
    /// 
    public MotionHistory(float timespan = 1f)
    {
        this.timespan = timespan;
    }

    ///
    /// Add a sample with the current time.
    ///     
    public void Add(Vector3 position, Vector3 forward)
    {
        history.Add(new MotionHistoryData(position, forward));
    }

    public void GetAverageMotion(out Vector3 position, out Vector3 forward, bool forwardVelocityBased = true, float forwardVelocityTimespan = 0.25f)
    {
        CleanHistory();

        position = Vector3.zero;
        // With no samples, position is zero and forward falls back to Vector3.forward.
        if (history.Count == 0)
        {
            forward = Vector3.forward;
            return;
        }

        foreach (MotionHistoryData fixedHistory in history)
        {
            position += fixedHistory.position;
        }
        position /= history.Count;

        if (forwardVelocityBased == false)
        {
            forward = Vector3.zero;
            foreach (MotionHistoryData fixedHistory in history)
            {
                forward += fixedHistory.forward;
            }
            forward /= history.Count;
        }
        else
        {
            int size = history.Count;

            // Use the current item in the array for the forward
            if (size == 1)
            {
                forward = history[0].forward;
            }
            else
            {
                forward = Vector3.zero;
                float windowStart = Time.realtimeSinceStartup - forwardVelocityTimespan / speed;
                int steps = 0;
                 
                for (int i = 1; i < size; i++)
                {
                    if (history[i].time > windowStart)
                    {
                        // Normalizing keeps only direction, so fast and slow steps weigh equally;
                        // a zero-length step adds zero.
                        forward += (history[i].position - history[i - 1].position).normalized;
                        steps++;
                    }
                }
                // Divides by the steps counted in the window; with none, forward stays zero.
                forward /= Mathf.Max(steps, 1);
            }
        }
    }

    public Vector3 GetAverageVelocity(float velocityTimespan = 0.25f)
    {
        CleanHistory();

        Vector3 averageVelocity = Vector3.zero;

        int size = history.Count;
        // With fewer than two samples there is no step, so zero is returned.
        if (size > 1)
        {
            float windowStart = Time.realtimeSinceStartup - velocityTimespan / speed;
            bool hit = false;
            float timeStart = 0f;

            for (int i = 1; i < size; i++)
            {
                MotionHistoryData fixedHistory = history[i];
                if (fixedHistory.time > windowStart)
                {
                    if (hit == false)
                    {
                        timeStart = history[i - 1].time;
                        hit = true;
                    }

                    // Sums consecutive steps, so the total equals the last position minus the one
                    // before the first in-window sample, whose time starts the divisor.
                    averageVelocity += (history[i].position - history[i - 1].position);
                }
            }
            // Example: samples at 10.0, 10.1 and 10.2 with x 0, 0.1 and 0.3, and a window start of
            // 10.05. The sum is 0.3 and the divisor is 10.2 − 10.0 = 0.2, giving 1.5 units per
            // second.
            averageVelocity /= (history[history.Count - 1].time - timeStart);
        }
        return averageVelocity;
    }

    void CleanHistory()
    {
        // Samples stamped before this cutoff are removed from the front until a recent one is
        // reached.
        float time = Time.realtimeSinceStartup - timespan / speed;

        while (history.Count > 0)
        {
            if (history[0].time < time)
            {
                history.RemoveAt(0);
            }
            else
            {
                break;
            }
        }
    }
}
