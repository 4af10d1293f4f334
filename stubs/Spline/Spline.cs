// Stand-in for the Spline package (Spline, SplineNode, SplineInterpolator, HermiteInterpolator): a real Hermite curve through the nodes, only the members the game calls.
using System.Collections.Generic;
using UnityEngine;

public class Spline : MonoBehaviour
{
    const int Samples = 16;

    public List<SplineNode> splineNodesArray = new List<SplineNode>();

    readonly SplineInterpolator interpolator = new HermiteInterpolator();

    // The nodes that begin or end a segment, in order (missing ones skipped).
    public SplineNode[] SegmentNodes => splineNodesArray.FindAll(n => n != null).ToArray();

    // param 0..1 along the curve's length.
    public Vector3 GetPositionOnSpline(float param)
    {
        Vector3[] points = Points();
        if (points.Length == 0) return Vector3.zero;
        if (points.Length == 1) return points[0];
        float[] starts = SegmentStarts(points);
        param = Mathf.Clamp01(param);
        int seg = 0;
        while (seg < points.Length - 2 && starts[seg + 1] <= param) seg++;
        float span = starts[seg + 1] - starts[seg];
        float t = span > 0f ? (param - starts[seg]) / span : 0f;
        return interpolator.InterpolateVector(t, seg, false, points, 0);
    }

    // Normalised length from the start to each node.
    internal float PosOf(SplineNode node)
    {
        SplineNode[] nodes = SegmentNodes;
        int index = System.Array.IndexOf(nodes, node);
        if (index < 0) throw new KeyNotFoundException("The node " + node.name + " is not on the spline " + name);
        return SegmentStarts(Points())[index];
    }

    Vector3[] Points() => System.Array.ConvertAll(SegmentNodes, n => n.transform.position);

    float[] SegmentStarts(Vector3[] points)
    {
        var starts = new float[points.Length];
        for (int seg = 0; seg < points.Length - 1; seg++)
        {
            float length = 0f;
            Vector3 prev = points[seg];
            for (int k = 1; k <= Samples; k++)
            {
                Vector3 p = interpolator.InterpolateVector(k / (float)Samples, seg, false, points, 0);
                length += (p - prev).magnitude;
                prev = p;
            }
            starts[seg + 1] = starts[seg] + length;
        }
        float total = starts[starts.Length - 1];
        for (int i = 0; i < starts.Length; i++) starts[i] = total > 0f ? starts[i] / total : (points.Length > 1 ? i / (float)(points.Length - 1) : 0f);
        return starts;
    }
}

public class SplineNode : MonoBehaviour
{
    public NodeParameterLookup Parameters => new NodeParameterLookup(this);

    public struct NodeParameterLookup
    {
        readonly SplineNode node;
        internal NodeParameterLookup(SplineNode node) { this.node = node; }
        public NodeParameters this[Spline spline] => new NodeParameters(spline.PosOf(node));
    }

    public class NodeParameters
    {
        internal NodeParameters(float posInSpline) { PosInSpline = posInSpline; }
        public float PosInSpline { get; }
    }
}

public abstract class SplineInterpolator
{
    // t 0..1 within the segment that starts at nodes[index]; derivativeOrder 0 = position, 1 = velocity, 2 = acceleration.
    public abstract Vector3 InterpolateVector(float t, int index, bool autoClose, Vector3[] nodes, int derivativeOrder);
}

// Cubic Hermite segments with Catmull-Rom tangents; ends are clamped unless autoClose wraps them.
public class HermiteInterpolator : SplineInterpolator
{
    public override Vector3 InterpolateVector(float t, int index, bool autoClose, Vector3[] nodes, int derivativeOrder)
    {
        int n = nodes.Length;
        int Idx(int i) => autoClose ? ((i % n) + n) % n : Mathf.Clamp(i, 0, n - 1);
        Vector3 p0 = nodes[Idx(index - 1)], p1 = nodes[Idx(index)], p2 = nodes[Idx(index + 1)], p3 = nodes[Idx(index + 2)];
        Vector3 m1 = (p2 - p0) * 0.5f, m2 = (p3 - p1) * 0.5f;
        float t2 = t * t, t3 = t2 * t;
        switch (derivativeOrder)
        {
            case 0:
                return p1 * (2f * t3 - 3f * t2 + 1f) + m1 * (t3 - 2f * t2 + t) + p2 * (-2f * t3 + 3f * t2) + m2 * (t3 - t2);
            case 1:
                return p1 * (6f * t2 - 6f * t) + m1 * (3f * t2 - 4f * t + 1f) + p2 * (-6f * t2 + 6f * t) + m2 * (3f * t2 - 2f * t);
            case 2:
                return p1 * (12f * t - 6f) + m1 * (6f * t - 4f) + p2 * (-12f * t + 6f) + m2 * (6f * t - 2f);
            default:
                throw new System.ArgumentOutOfRangeException(nameof(derivativeOrder));
        }
    }
}
