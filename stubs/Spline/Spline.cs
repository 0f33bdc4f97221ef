// Stand-in for a spline package's Spline component (working replacement): a Catmull-Rom curve through its nodes, parametrised by arc length.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    private const int SamplesPerSegment = 16;

    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    // The nodes are the SplineNode components under this object, in hierarchy order.
    private void Awake()
    {
        CollectNodes();
    }

    public float Length
    {
        get
        {
            float[] lengths = SampleLengths();
            return lengths[lengths.Length - 1];
        }
    }

    // t in [0,1] along the arc length.
    public Vector3 GetPositionOnSpline(float t)
    {
        if (splineNodesArray.Count == 0)
        {
            CollectNodes();
        }
        if (splineNodesArray.Count == 0)
        {
            return transform.position;
        }
        return Evaluate(ArcToCurveParam(t, SampleLengths()));
    }

    // The arc-length t of the curve point closest to point: the best of a coarse sampling, then
    // narrowed by halving the search step iterations times.
    public float GetClosestPointParam(Vector3 point, int iterations)
    {
        float[] lengths = SampleLengths();
        int samples = lengths.Length - 1;
        if (samples <= 0 || lengths[samples] <= 0f)
        {
            return 0f;
        }
        float step = 1f / samples;
        float best = 0f;
        float bestDistance = float.MaxValue;
        for (int i = 0; i <= samples; i++)
        {
            float d = (Evaluate(ArcToCurveParam(i * step, lengths)) - point).sqrMagnitude;
            if (d < bestDistance)
            {
                bestDistance = d;
                best = i * step;
            }
        }
        for (int k = 0; k < iterations; k++)
        {
            step *= 0.5f;
            foreach (float candidate in new float[] { best - step, best + step })
            {
                float t = Mathf.Clamp01(candidate);
                float d = (Evaluate(ArcToCurveParam(t, lengths)) - point).sqrMagnitude;
                if (d < bestDistance)
                {
                    bestDistance = d;
                    best = t;
                }
            }
        }
        return best;
    }

    private void CollectNodes()
    {
        SplineNode[] nodes = GetComponentsInChildren<SplineNode>();
        if (nodes.Length > 0)
        {
            splineNodesArray = new List<SplineNode>(nodes);
        }
    }

    // Curve parameter u in [0, nodes - 1]: segment index plus position in the segment.
    private Vector3 Evaluate(float u)
    {
        int count = splineNodesArray.Count;
        if (count == 1)
        {
            return splineNodesArray[0].transform.position;
        }
        int segment = Mathf.Clamp((int)u, 0, count - 2);
        float s = u - segment;
        Vector3 p1 = splineNodesArray[segment].transform.position;
        Vector3 p2 = splineNodesArray[segment + 1].transform.position;
        Vector3 p0 = segment > 0 ? splineNodesArray[segment - 1].transform.position : p1;
        Vector3 p3 = segment + 2 < count ? splineNodesArray[segment + 2].transform.position : p2;
        float s2 = s * s;
        float s3 = s2 * s;
        return 0.5f * (2f * p1 + (p2 - p0) * s + (2f * p0 - 5f * p1 + 4f * p2 - p3) * s2 + (3f * p1 - p0 - 3f * p2 + p3) * s3);
    }

    // Cumulative arc length at each sample of u, SamplesPerSegment samples per segment.
    private float[] SampleLengths()
    {
        if (splineNodesArray.Count == 0)
        {
            CollectNodes();
        }
        int segments = Mathf.Max(0, splineNodesArray.Count - 1);
        float[] lengths = new float[segments * SamplesPerSegment + 1];
        if (segments == 0)
        {
            return lengths;
        }
        Vector3 previous = Evaluate(0f);
        for (int i = 1; i < lengths.Length; i++)
        {
            Vector3 current = Evaluate((float)i / SamplesPerSegment);
            lengths[i] = lengths[i - 1] + (current - previous).magnitude;
            previous = current;
        }
        return lengths;
    }

    private float ArcToCurveParam(float t, float[] lengths)
    {
        int last = lengths.Length - 1;
        if (last <= 0 || lengths[last] <= 0f)
        {
            return 0f;
        }
        float target = Mathf.Clamp01(t) * lengths[last];
        int low = 0;
        int high = last;
        while (high - low > 1)
        {
            int mid = (low + high) / 2;
            if (lengths[mid] < target)
            {
                low = mid;
            }
            else
            {
                high = mid;
            }
        }
        float span = lengths[high] - lengths[low];
        float f = span > 0f ? (target - lengths[low]) / span : 0f;
        return (low + f) / SamplesPerSegment;
    }
}

// A control point of a Spline; its transform position is the node position.
public class SplineNode : MonoBehaviour
{
}
