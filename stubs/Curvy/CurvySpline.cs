// Stand-in for Curvy's CurvySpline: a curve through its child control points (CurvySplineSegment,
// in sibling order), straight or Catmull-Rom between them, open or closed. Positions and
// tangents are in the spline's local space. TF runs 0..1 over the whole spline, each segment
// taking an equal share; distances are arc lengths measured along sampled segments.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public enum CurvyInterpolation
    {
        Linear,
        CatmullRom
    }

    public class CurvySpline : MonoBehaviour
    {
        /// <summary>
        /// Samples per segment for arc lengths and the nearest-point search.
        /// </summary>
        private const int Samples = 16;

        public CurvyInterpolation Interpolation = CurvyInterpolation.CatmullRom;

        /// <summary>
        /// Whether a last segment joins the last control point back to the first.
        /// </summary>
        public bool Closed;

        // Cached geometry, rebuilt by Refresh (not copied by Instantiate).
        [NonSerialized]
        private int cachedFrame = -1;
        [NonSerialized]
        private int cachedChildCount = -1;
        [NonSerialized]
        private bool cachedClosed;
        [NonSerialized]
        private CurvyInterpolation cachedInterpolation;
        [NonSerialized]
        private List<CurvySplineSegment> controlPoints = new List<CurvySplineSegment>();
        [NonSerialized]
        private Vector3[] points = new Vector3[0];
        // lengths[s * (Samples + 1) + i]: arc length from the spline start to sample i of segment s.
        [NonSerialized]
        private float[] lengths = new float[0];

        /// <summary>
        /// The control points: child CurvySplineSegments in sibling order.
        /// </summary>
        public List<CurvySplineSegment> ControlPoints
        {
            get
            {
                Refresh();
                return controlPoints;
            }
        }

        /// <summary>
        /// Length of the whole spline.
        /// </summary>
        public float Length
        {
            get
            {
                Refresh();
                return lengths.Length > 0 ? lengths[lengths.Length - 1] : 0f;
            }
        }

        private int SegmentCount
        {
            get
            {
                int n = points.Length;
                if (n < 2)
                {
                    return 0;
                }
                return Closed ? n : n - 1;
            }
        }

        /// <summary>
        /// Rebuilds the control point list (once per frame, or when the number of children
        /// changes) and the positions and arc lengths (whenever a control point or the spline
        /// moved), so edits are picked up at once.
        /// </summary>
        private void Refresh()
        {
            bool listChanged = cachedFrame != Time.frameCount || cachedChildCount != transform.childCount
                || !controlPoints.TrueForAll(cp => cp != null && cp.transform.parent == transform);
            if (listChanged)
            {
                cachedFrame = Time.frameCount;
                cachedChildCount = transform.childCount;
                controlPoints = new List<CurvySplineSegment>();
                for (int i = 0; i < transform.childCount; i++)
                {
                    CurvySplineSegment cp = transform.GetChild(i).GetComponent<CurvySplineSegment>();
                    if (cp != null)
                    {
                        controlPoints.Add(cp);
                    }
                }
            }

            bool moved = listChanged || points.Length != controlPoints.Count || cachedClosed != Closed || cachedInterpolation != Interpolation;
            Vector3[] current = new Vector3[controlPoints.Count];
            for (int i = 0; i < current.Length; i++)
            {
                current[i] = transform.InverseTransformPoint(controlPoints[i].transform.position);
                if (!moved && current[i] != points[i])
                {
                    moved = true;
                }
            }
            if (!moved)
            {
                return;
            }
            points = current;
            cachedClosed = Closed;
            cachedInterpolation = Interpolation;

            int segments = SegmentCount;
            lengths = new float[segments * (Samples + 1)];
            float total = 0f;
            for (int s = 0; s < segments; s++)
            {
                Vector3 previous = SegmentPoint(s, 0f);
                lengths[s * (Samples + 1)] = total;
                for (int i = 1; i <= Samples; i++)
                {
                    Vector3 sample = SegmentPoint(s, (float)i / Samples);
                    total += (sample - previous).magnitude;
                    lengths[s * (Samples + 1) + i] = total;
                    previous = sample;
                }
            }
        }

        private Vector3 Point(int index)
        {
            int n = points.Length;
            if (Closed)
            {
                return points[((index % n) + n) % n];
            }
            return points[Math.Max(0, Math.Min(n - 1, index))];
        }

        private Vector3 SegmentPoint(int segment, float f)
        {
            Vector3 p1 = Point(segment);
            Vector3 p2 = Point(segment + 1);
            if (Interpolation == CurvyInterpolation.Linear)
            {
                return p1 + (p2 - p1) * f;
            }
            Vector3 p0 = Point(segment - 1);
            Vector3 p3 = Point(segment + 2);
            float f2 = f * f;
            float f3 = f2 * f;
            return (p1 * 2f + (p2 - p0) * f + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * f2 + (p1 * 3f - p0 - p2 * 3f + p3) * f3) * 0.5f;
        }

        private Vector3 SegmentDerivative(int segment, float f)
        {
            Vector3 p1 = Point(segment);
            Vector3 p2 = Point(segment + 1);
            if (Interpolation == CurvyInterpolation.Linear)
            {
                return p2 - p1;
            }
            Vector3 p0 = Point(segment - 1);
            Vector3 p3 = Point(segment + 2);
            return ((p2 - p0) + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (2f * f) + (p1 * 3f - p0 - p2 * 3f + p3) * (3f * f * f)) * 0.5f;
        }

        /// <summary>
        /// Splits a TF into segment index and the position within that segment (0..1).
        /// </summary>
        private void Locate(float tf, out int segment, out float f)
        {
            int segments = SegmentCount;
            tf = Closed ? tf - (float)Math.Floor(tf) : Mathf.Clamp01(tf);
            float scaled = tf * segments;
            segment = Math.Min((int)scaled, segments - 1);
            f = scaled - segment;
        }

        /// <summary>
        /// Local position at TF.
        /// </summary>
        public Vector3 InterpolateFast(float tf)
        {
            Refresh();
            if (points.Length == 0)
            {
                return Vector3.zero;
            }
            if (SegmentCount == 0)
            {
                return points[0];
            }
            int segment;
            float f;
            Locate(tf, out segment, out f);
            return SegmentPoint(segment, f);
        }

        /// <summary>
        /// Normalized local direction of the spline at TF.
        /// </summary>
        public Vector3 GetTangentFast(float tf)
        {
            Refresh();
            if (SegmentCount == 0)
            {
                return Vector3.zero;
            }
            int segment;
            float f;
            Locate(tf, out segment, out f);
            Vector3 d = SegmentDerivative(segment, f);
            if (d.sqrMagnitude < 1e-12f)
            {
                d = SegmentPoint(segment, Math.Min(1f, f + 0.01f)) - SegmentPoint(segment, Math.Max(0f, f - 0.01f));
            }
            return d.normalized;
        }

        /// <summary>
        /// Distance along the spline from its start to TF.
        /// </summary>
        public float TFToDistance(float tf)
        {
            Refresh();
            if (SegmentCount == 0)
            {
                return 0f;
            }
            int segment;
            float f;
            Locate(tf, out segment, out f);
            float scaled = f * Samples;
            int i = Math.Min((int)scaled, Samples - 1);
            float a = lengths[segment * (Samples + 1) + i];
            float b = lengths[segment * (Samples + 1) + i + 1];
            return a + (b - a) * (scaled - i);
        }

        /// <summary>
        /// TF at a distance along the spline (clamped to the ends, or wrapped when closed).
        /// </summary>
        public float DistanceToTF(float distance)
        {
            Refresh();
            int segments = SegmentCount;
            float length = Length;
            if (segments == 0 || length <= 0f)
            {
                return 0f;
            }
            if (Closed)
            {
                distance = distance - (float)Math.Floor(distance / length) * length;
            }
            else
            {
                distance = Math.Max(0f, Math.Min(length, distance));
            }

            int lo = 0;
            int hi = lengths.Length - 1;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (lengths[mid] <= distance)
                {
                    lo = mid;
                }
                else
                {
                    hi = mid;
                }
            }
            int segment = lo / (Samples + 1);
            int i = lo % (Samples + 1);
            if (i == Samples)
            {
                // The last sample of a segment equals the first of the next.
                return (float)(segment + 1) / segments;
            }
            float a = lengths[lo];
            float b = lengths[lo + 1];
            float part = b > a ? (distance - a) / (b - a) : 0f;
            return (segment + (i + part) / Samples) / segments;
        }

        /// <summary>
        /// Local position at a distance along the spline.
        /// </summary>
        public Vector3 InterpolateByDistanceFast(float distance)
        {
            return InterpolateFast(DistanceToTF(distance));
        }

        /// <summary>
        /// Normalized local direction at a distance along the spline.
        /// </summary>
        public Vector3 GetTangentByDistanceFast(float distance)
        {
            return GetTangentFast(DistanceToTF(distance));
        }

        /// <summary>
        /// TF of the spline point nearest to a local position, searching the segments from
        /// startSegmentIndex to stopSegmentIndex (-1: to the last).
        /// </summary>
        public float GetNearestPointTF(Vector3 localPosition, int startSegmentIndex = 0, int stopSegmentIndex = -1)
        {
            Refresh();
            int segments = SegmentCount;
            if (segments == 0)
            {
                return 0f;
            }
            int first = Math.Max(0, Math.Min(segments - 1, startSegmentIndex));
            int last = stopSegmentIndex < 0 ? segments - 1 : Math.Max(first, Math.Min(segments - 1, stopSegmentIndex));

            int bestSegment = first;
            float bestF = 0f;
            float bestDistance = float.MaxValue;
            for (int s = first; s <= last; s++)
            {
                for (int i = 0; i <= Samples; i++)
                {
                    float f = (float)i / Samples;
                    float d = (SegmentPoint(s, f) - localPosition).sqrMagnitude;
                    if (d < bestDistance)
                    {
                        bestDistance = d;
                        bestSegment = s;
                        bestF = f;
                    }
                }
            }

            // Narrow down around the best sample.
            float step = 1f / Samples;
            float lo = Math.Max(0f, bestF - step);
            float hi = Math.Min(1f, bestF + step);
            for (int iteration = 0; iteration < 20; iteration++)
            {
                float m1 = lo + (hi - lo) / 3f;
                float m2 = hi - (hi - lo) / 3f;
                if ((SegmentPoint(bestSegment, m1) - localPosition).sqrMagnitude < (SegmentPoint(bestSegment, m2) - localPosition).sqrMagnitude)
                {
                    hi = m2;
                }
                else
                {
                    lo = m1;
                }
            }
            float bestLocal = (lo + hi) * 0.5f;
            return (bestSegment + bestLocal) / segments;
        }

        /// <summary>
        /// World position of a local spline position.
        /// </summary>
        public Vector3 ToWorldPosition(Vector3 localPosition)
        {
            return transform.TransformPoint(localPosition);
        }

        /// <summary>
        /// Distance along the spline to a control point.
        /// </summary>
        internal float ControlPointDistance(CurvySplineSegment controlPoint)
        {
            Refresh();
            int index = controlPoints.IndexOf(controlPoint);
            int segments = SegmentCount;
            if (index <= 0 || segments == 0)
            {
                return 0f;
            }
            if (index >= segments)
            {
                return Length;
            }
            return lengths[index * (Samples + 1)];
        }
    }
}
