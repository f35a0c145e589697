/*
 * Drives a traffic car along a Curvy spline. Each Control call fires events for control points it
 * has passed, which may branch onto a connected spline. It then steers toward the tangent a
 * look-ahead distance beyond its nearest spline point. If the car drifts beyond
 * MaxDistanceFromSpline, the spline is dropped and the car rolls on until TrafficController offers
 * a nearby, aligned spline. A fan of rays along the steering direction then looks for obstacles
 * within a speed-based braking distance, and gas and brake ease toward the desired speed.
 */
using System;
using System.Collections.Generic;
using Crossing.Levels.Traffic.Splines;
using Crossing.Levels.Generators;
using FluffyUnderware.Curvy;
using cydarel.Utilities;

#region
using UnityEngine;
#endregion

namespace Crossing.Levels.Traffic
{
    public class SplineCar : TrafficCar
    {
        public float SplineLookAheadDistance = 2f;
        [Header("Spline")]
        public float MaxDistanceFromSpline;

        [Tooltip("Fuck this")]
        public bool FollowReverseSpline;
        public CurvySpline Spline;
        /// <summary>
        /// Distance along the current spline to the car's nearest point. It is set in each Control
        /// call and read on the next call to detect passed control points.
        /// </summary>
        private float splineDistance;

        public LayerMask VisionLayers;
        public float VisionRayOffset;
        public int ExtraVisionRays;
        public float ExtraVisionDistance;
        public float MaxBrakeTime;
        public float VisionRayHeightOffset;

        /// <summary>
        /// Control points whose events have fired. Entries are never removed, so each point fires
        /// at most once for this car.
        /// </summary>
        private List<CurvySplineSegment> pastControlPoints = new List<CurvySplineSegment>();

        public SafeEvent<CurvySplineSegment> OnControlPointPassed = new SafeEvent<CurvySplineSegment>();

        private Vector3 nextWorldPosition;
        private Vector3 nearestSplineWorldPosition;
        private Ray[] visionRays;

        protected override void Start()
        {
            base.Start();
            if (Spline)
            {
                // Places and orients the car at the spline's start; the interpolated point and
                // tangent are local, hence the world conversions.
                Vector3 zeroPoint = Spline.InterpolateFast(0f);
                transform.position = Spline.ToWorldPosition(zeroPoint);
                Vector3 tangentAtZero = Spline.GetTangentFast(0f);
                Vector3 dirAtZero = Spline.transform.TransformDirection(tangentAtZero);
                transform.rotation = Quaternion.LookRotation(dirAtZero);
            }

            // One centre ray plus one pair per extra ray. For example, ExtraVisionRays 2 gives 5
            // rays: index 2 in the centre, then indices 1 and 3, and 0 and 4, offset by one and
            // two VisionRayOffset.
            visionRays = new Ray[1 + ExtraVisionRays*2];
        }

        protected override void Control()
        {
            base.Control();
            // Parked cars keep the braking set by TrafficCar.Control and skip steering and vision.
            if (Parked)
            {
                return;
            }
            // Direction for the vision rays while no spline is followed.
            Vector3 dir = CarController.chassis.transform.forward;
            if (Spline)
            {
                foreach (CurvySplineSegment cp in Spline.ControlPoints)
                {
                    // Compares against the previous call's distance, so a point counts as passed
                    // once the car's nearest spline point lies beyond it.
                    if (cp.Distance < splineDistance && !pastControlPoints.Contains(cp))
                    {
                        pastControlPoints.Add(cp);
                        OnControlPointPassed.Invoke(cp);
                        ControlPointEvent[] events = cp.GetComponentsInChildren<ControlPointEvent>();
                        foreach (ControlPointEvent ev in events)
                        {
                            ev.Invoke(this);
                        }
                        if (cp.ConnectedControlPoints.Count > 0 && !cp.IsFirstControlPoint)
                        {
                            // Range(-1, n) yields -1 to n-1, and -1 stays on this spline. With two
                            // connections, staying, the first and the second each have a
                            // one-in-three chance; the first control point never branches.
                            int connectionIndex = UnityEngine.Random.Range(-1, cp.ConnectedControlPoints.Count);
                            if (connectionIndex < 0)
                            {
                                continue;
                            }
                            CurvySplineSegment newCP = cp.ConnectedControlPoints[connectionIndex];
                            Spline = newCP.Spline;
                            splineDistance = 0f;
                        }
                    }
                }

                float currentAngle = Mathf.Atan2(transform.forward.z, transform.forward.x)*Mathf.Rad2Deg;
                
                // GetNearestPointTF works in the spline's local space, so the car's position is
                // converted before the query.
                Vector3 splinePos = Spline.transform.InverseTransformPoint(transform.position);
                float nearestTF = Spline.GetNearestPointTF(splinePos, 0);
                splineDistance = Spline.TFToDistance(nearestTF);

                Vector3 splineTangentAtNearest = Spline.GetTangentFast(nearestTF);
                Vector3 splineDirAtNearest = Spline.transform.TransformDirection(splineTangentAtNearest);
                float splineAngleAtNearest = Mathf.Atan2(splineDirAtNearest.z, splineDirAtNearest.x)*Mathf.Rad2Deg;

                Vector3 nearestSplinePos = Spline.InterpolateFast(nearestTF);
                nearestSplineWorldPosition = Spline.ToWorldPosition(nearestSplinePos);

                // When the car is too far away the spline is dropped, and later calls search for a
                // new one.
                if (Vector3.SqrMagnitude(nearestSplineWorldPosition - transform.position) > MaxDistanceFromSpline*MaxDistanceFromSpline)
                {
                    Spline = null;
                }
                else
                {
                    // Check distance
                    float splineDistanceToUse = splineDistance + SplineLookAheadDistance;

                    // Aiming at the tangent SplineLookAheadDistance further along, instead of at
                    // the nearest point, lets the car start turning before it reaches a bend.
                    Vector3 splineTangent = Spline.GetTangentByDistanceFast(splineDistanceToUse);
                    dir = Spline.transform.TransformDirection(splineTangent);

                    float splineAngle = Mathf.Atan2(dir.z, dir.x)*Mathf.Rad2Deg;

                    Vector3 nextSplinePos = Spline.InterpolateByDistanceFast(splineDistanceToUse);
                    nextWorldPosition = Spline.ToWorldPosition(nextSplinePos);

                    float dAngle = Mathf.DeltaAngle(currentAngle, splineAngle);

                    float dAngleReverse = Mathf.DeltaAngle(currentAngle, splineAngle - 180f);
                    // With FollowReverseSpline, the car aims along whichever of the tangent or its
                    // opposite is closer to its heading, so it can follow a spline backwards;
                    // otherwise it always uses the forward tangent.
                    float dAngleToUse = Mathf.Abs(dAngle) < Mathf.Abs(dAngleReverse) || !FollowReverseSpline ? dAngle : dAngleReverse;

                    float steerAngleMax = CarController.steerAngle;
                    // Atan2(z, x) angles grow counter-clockwise seen from above, so the sign is
                    // negated. Steering scales with the angle error and reaches full lock when the
                    // error equals CarController.steerAngle.
                    SteeringInput = Mathf.Clamp01(Mathf.Abs(dAngleToUse)/steerAngleMax)*-Mathf.Sign(dAngleToUse);
                }
            }
            else
            {
                SteeringInput = 0f;
                if (TrafficController.Instance)
                {
                    Vector3 point;
                    Vector3 tangent;
                    TrafficSpline spline = TrafficController.Instance.NearestSpline(transform.position, MaxDistanceFromSpline, out point,
                        out tangent);
                    // A found spline is adopted only when the car already faces roughly along its
                    // tangent (dot above 0.5), not onto a spline running the opposite way.
                    if (spline && Vector3.Dot(transform.forward, tangent) > 0.5f)
                    {
                        Spline = spline.Spline;
                    }
                }
            }

            // Obstacle avoidance
            MeshRenderer renderer = CarController.chassis.GetComponentInChildren<MeshRenderer>();
            // Rays start at the chassis mesh's bounds centre, lowered by VisionRayHeightOffset,
            // and point along dir, which is the look-ahead tangent when a spline is followed.
            visionRays[ExtraVisionRays] = new Ray(renderer.bounds.center + Vector3.down*VisionRayHeightOffset, dir);
            for (int i = 0; i < ExtraVisionRays; i++)
            {
                Vector3 center = renderer.bounds.center;
                Vector3 offset = transform.right*VisionRayOffset*(i + 1);
                visionRays[ExtraVisionRays - i - 1] = new Ray(center - offset + Vector3.down*VisionRayHeightOffset,
                    dir);
                visionRays[ExtraVisionRays + i + 1] = new Ray(center + offset + Vector3.down*VisionRayHeightOffset,
                    dir);
            }

            // Braking distance grows with the square of speed. Example: MaxBrakeTime 2, maxspeed
            // 100 and speed 50 give 1 second and 50 units, and the rays add ExtraVisionDistance on
            // top.
            float dynamicBrakeTime = MaxBrakeTime*CarController.speed/CarController.maxspeed;
            float brakeDistance = CarController.speed*dynamicBrakeTime;

            bool hit = false;
            for (int i = 0; i < visionRays.Length; i++)
            {
                RaycastHit hitInfo;
                if (Physics.Raycast(visionRays[i], out hitInfo, brakeDistance + ExtraVisionDistance, VisionLayers))
                {
                    // Hits on this car's own colliders are ignored; any other car, or any collider
                    // that is not a car, counts as an obstacle.
                    Car hitCar = hitInfo.collider.GetComponentInParent<Car>();
                    if (hitCar)
                    {
                        if (hitCar != this)
                        {
                            hit = true;
                        }
                    }
                    else
                    {
                        hit = true;
                    }
                }
                if (hit)
                {
                    break;
                }
            }
            // Gas and brake ease toward 0 or 1 at a rate of 5 times deltaTime. Example: with
            // DesiredSpeed 30 and tolerance 5, the car accelerates below 25 when no ray hits and
            // brakes above 35 or on any hit; in between it releases both.
            if (!hit && CarController.speed < DesiredSpeed - DesiredSpeedTolerance)
            {
                GasInput = Mathf.Lerp(GasInput, 1f, 5f*Time.deltaTime);
            }
            else
            {
                GasInput = Mathf.Lerp(GasInput, 0f, 5f*Time.deltaTime);
            }

            if (hit || CarController.speed > DesiredSpeed + DesiredSpeedTolerance)
            {
                BrakeInput = Mathf.Lerp(BrakeInput, 1f, 5f*Time.deltaTime);
            }
            else
            {
                BrakeInput = Mathf.Lerp(BrakeInput, 0f, 5f*Time.deltaTime);
            }
        }

        private void OnDrawGizmos()
        {
            // visionRays is created only in Start, so gizmos are drawn only in play mode; rays are
            // drawn at ExtraVisionDistance, not the full cast length.
            if (!Application.isPlaying)
            {
                return;
            }
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(nextWorldPosition, 0.1f);
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(nearestSplineWorldPosition, 0.1f);

            Gizmos.color = Color.white;
            for (int i = 0; i < visionRays.Length; i++)
            {
                Gizmos.DrawLine(visionRays[i].origin, visionRays[i].origin + visionRays[i].direction * ExtraVisionDistance);
            }
        }
    }
}
