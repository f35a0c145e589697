/*
 * Keeps the scene's traffic spawners and splines behind a static Instance. Update totals the
 * spawned cars of spawners active in the hierarchy into SpawnCount, which spawners compare with
 * SpawnLimit. Splines register in their Start, and their order in the list defines NextSpline.
 * NearestSpline picks a spline by its closest control point, then asks the Curvy spline for the
 * exact nearest point and tangent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class TrafficController : MonoBehaviour
    {
        public static TrafficController Instance;
        public int SpawnLimit;
        public int SpawnCount;
        public List<TrafficSpawner> Spawners = new List<TrafficSpawner>();
        public List<TrafficSpline> Splines = new List<TrafficSpline>();

        private List<TrafficSpline> temp = new List<TrafficSpline>();

        protected virtual void Awake()
        {
            Instance = this;
        }

        private void Update()
        {
            // Rebuilt from zero each frame; spawners whose objects are inactive add nothing.
            SpawnCount = 0;
            
            Spawners.ForEach(s =>
            {
                if (s.gameObject.activeInHierarchy)
                {
                    SpawnCount += s.Spawns.Count;
                }
            });
        }

        public void AddSpline(TrafficSpline spline)
        {
            if (!Splines.Contains(spline))
            {
                Splines.Add(spline);
            }
        }

        public void RemoveSpline(TrafficSpline spline)
        {
            Splines.Remove(spline);
        }

        /// <summary>
        /// Returns the spline registered right after current, or null when current is not
        /// registered or is the last; with three splines, index 2 gives null.
        /// </summary>
        public TrafficSpline NextSpline(TrafficSpline current)
        {
            var index = Splines.IndexOf(current);
            if (index < 0 || index >= Splines.Count - 1)
            {
                return null;
            }

            return Splines[index + 1];
        }

        /// <summary>
        /// Measures to control point positions, not to the curve itself; a spline without control
        /// points yields float.MaxValue.
        /// </summary>
        public float SquareDistanceFromSpline(Vector3 position, TrafficSpline spline)
        {
            float nearestDistance = float.MaxValue;
            foreach (var controlPoint in spline.Spline.ControlPoints)
            {
                var distance = (controlPoint.transform.position - position).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                }
            }

            return nearestDistance;
        }

        public TrafficSpline NearestSpline(Vector3 position, float maxDistance, out Vector3 splinePoint, out Vector3 splineDirection)
        {
            splinePoint = position;
            splineDirection = Vector3.zero;

            if (Splines.Count == 0)
            {
                return null;
            }
            
            
            // Seeded with the first spline; the strict comparison keeps the earliest spline on
            // ties.
            TrafficSpline nearestSpline = Splines[0];
            float nearestDistance = float.MaxValue;

            foreach (var spline in Splines)
            {
                var nearestSplineDistance = SquareDistanceFromSpline(position, spline);
                if (nearestSplineDistance < nearestDistance)
                {
                    nearestSpline = spline;
                    nearestDistance = nearestSplineDistance;
                }
            }

            // Compared in squared units: with maxDistance 10 the limit is 100, so a nearest
            // control point 12 units away (144) returns null, with the out values left at the
            // input position and zero.
            if (nearestDistance > maxDistance * maxDistance)
            {
                return null;
            }
            
            // The Curvy queries work in the spline's local space, so the position is converted in
            // and the point and tangent are converted back to world space.
            var localPosition = nearestSpline.Spline.transform.InverseTransformPoint(position);
            var tf = nearestSpline.Spline.GetNearestPointTF(localPosition);
            var localPoint = nearestSpline.Spline.InterpolateFast(tf);
            splinePoint = nearestSpline.Spline.transform.TransformPoint(localPoint);
            var localDirection = nearestSpline.Spline.GetTangentFast(tf);
            splineDirection = nearestSpline.Spline.transform.TransformDirection(localDirection).normalized;

            return nearestSpline;
        }

        protected virtual void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
