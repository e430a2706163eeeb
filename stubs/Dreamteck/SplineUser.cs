// Stand-in for Dreamteck Splines' SplineUser (the asset cannot be had here): the spline is a list of world points joined by
// straight segments, and a percent along it is measured by length.
using System.Collections.Generic;
using UnityEngine;

namespace Dreamteck.Splines
{
    public class SplineUser : MonoBehaviour
    {
        // Not Dreamteck API (Dreamteck's SplineUser reads its points from a SplineComputer): the spline's points, set by the host.
        public List<Vector3> points = new List<Vector3>();

        public Vector3 EvaluatePosition(double percent)
        {
            if (points == null || points.Count == 0) return transform.position;
            if (points.Count == 1) return points[0];
            double p = percent < 0 ? 0 : percent > 1 ? 1 : percent;
            double total = 0;
            for (int i = 1; i < points.Count; i++) total += Vector3.Distance(points[i - 1], points[i]);
            if (total <= 0) return points[0];
            double left = p * total;
            for (int i = 1; i < points.Count; i++)
            {
                double seg = Vector3.Distance(points[i - 1], points[i]);
                if (left <= seg && seg > 0) return Vector3.Lerp(points[i - 1], points[i], (float)(left / seg));
                left -= seg;
            }
            return points[points.Count - 1];
        }
    }
}
