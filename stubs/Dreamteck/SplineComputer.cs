// Stand-in for Dreamteck Splines' SplineComputer, SplinePoint and Node: a Catmull-Rom spline through kept world-space points.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    [Serializable]
    public struct SplinePoint
    {
        public Vector3 position;
    }

    public class SplineComputer : MonoBehaviour
    {
        [SerializeField] private SplinePoint[] points = new SplinePoint[0];
        /// <summary>
        /// Nothing here adds to _nodes, so GetNodes always returns an empty dictionary, whereas
        /// Dreamteck Splines returns the nodes connected to points in the range.
        /// </summary>
        private readonly Dictionary<int, Node> _nodes = new Dictionary<int, Node>();

        /// <summary>
        /// Nothing in this stub raises onRebuild, whereas in Dreamteck Splines it fires after the
        /// spline rebuilds.
        /// </summary>
        public event Action onRebuild;

        public double GetPointPercent(int pointIndex)
        {
            if (points.Length < 2) return 0.0;
            return (double)Mathf.Clamp(pointIndex, 0, points.Length - 1) / (points.Length - 1);
        }

        public Dictionary<int, Node> GetNodes(double percent = 0.0, double to = 1.0)
        {
            Dictionary<int, Node> result = new Dictionary<int, Node>();
            foreach (KeyValuePair<int, Node> pair in _nodes)
            {
                double p = GetPointPercent(pair.Key);
                if (pair.Value != null && p >= percent && p <= to) result[pair.Key] = pair.Value;
            }
            return result;
        }

        public Vector3 EvaluatePosition(double percent)
        {
            int n = points.Length;
            if (n == 0) return transform.position;
            if (n == 1) return points[0].position;
            double scaled = Math.Max(0.0, Math.Min(1.0, percent)) * (n - 1);
            int i = Math.Min((int)scaled, n - 2);
            float t = (float)(scaled - i);
            Vector3 p1 = points[i].position;
            Vector3 p2 = points[i + 1].position;
            Vector3 p0 = i > 0 ? points[i - 1].position : 2f * p1 - p2;
            Vector3 p3 = i + 2 < n ? points[i + 2].position : 2f * p2 - p1;
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        public double CalculateLength(double from = 0.0, double to = 1.0)
        {
            int n = points.Length;
            if (n < 2 || to <= from) return 0.0;
            int steps = Math.Max(1, (int)Math.Ceiling((to - from) * (n - 1) * 16));
            double length = 0.0;
            Vector3 previous = EvaluatePosition(from);
            for (int s = 1; s <= steps; s++)
            {
                Vector3 current = EvaluatePosition(from + (to - from) * s / steps);
                length += Vector3.Distance(previous, current);
                previous = current;
            }
            return length;
        }

        /// The percent reached by travelling distance (negative goes back) from a percent, clamped to the ends.
        internal double Travel(double start, float distance)
        {
            double length = CalculateLength();
            if (length <= 0.0) return start;
            return Math.Max(0.0, Math.Min(1.0, start + distance / length));
        }
    }

    public class Node : MonoBehaviour
    {
        [Serializable]
        public class Connection
        {
            public int pointIndex;
        }

        /// <summary>
        /// Nothing here adds connections, so GetConnections always returns an empty array.
        /// </summary>
        private readonly List<Connection> _connections = new List<Connection>();

        public Connection[] GetConnections() => _connections.ToArray();
    }
}
