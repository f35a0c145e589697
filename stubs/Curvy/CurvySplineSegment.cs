// Stand-in for Curvy's CurvySplineSegment: a control point of a CurvySpline (a child GameObject
// of the spline, in sibling order) and the segment that starts at it; it can be connected to
// control points of other splines.
using System.Collections.Generic;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySplineSegment : MonoBehaviour
    {
        /// <summary>
        /// Control points of other splines joined to this one (the same place on the road net).
        /// </summary>
        public List<CurvySplineSegment> ConnectedControlPoints = new List<CurvySplineSegment>();

        /// <summary>
        /// The spline this control point belongs to (its parent).
        /// </summary>
        public CurvySpline Spline
        {
            get { return transform.parent != null ? transform.parent.GetComponent<CurvySpline>() : null; }
        }

        /// <summary>
        /// Index among the spline's control points (-1 when not under a spline).
        /// </summary>
        private int ControlPointIndex
        {
            get
            {
                CurvySpline spline = Spline;
                return spline != null ? spline.ControlPoints.IndexOf(this) : -1;
            }
        }

        public bool IsFirstControlPoint
        {
            get { return ControlPointIndex == 0; }
        }

        /// <summary>
        /// Distance along the spline from its start to this control point.
        /// </summary>
        public float Distance
        {
            get
            {
                CurvySpline spline = Spline;
                return spline != null ? spline.ControlPointDistance(this) : 0f;
            }
        }
    }
}
