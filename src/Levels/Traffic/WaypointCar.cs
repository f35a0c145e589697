/*
 * Drives a traffic car along headings taken from TrafficWaypoint triggers and brakes for anything
 * seen ahead. OnTriggerEnter picks a heading at each new waypoint and puts that choice's listed
 * waypoints on an ignore list, which Update expires after 10 seconds. Control steers toward the
 * line through the last waypoint at that heading and casts a fan of parallel rays whose length
 * grows with speed. It then eases gas and brake toward full or zero, depending on obstacles and
 * the desired speed band.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class WaypointCar : TrafficCar
    {
        [Header("Waypoint Car")]
        public LayerMask VisionLayers;
        public float VisionRayOffset;
        public int ExtraVisionRays;
        public float ExtraVisionDistance;
        public float MaxBrakeTime;
        public float VisionRayHeightOffset;

        private MeshRenderer chassisMeshRenderer;
        private Ray[] visionRays;
        private float visionDistance;
        private List<TrafficWaypoint> waypointsToRemove = new List<TrafficWaypoint>(); 
        public TrafficWaypoint lastWaypoint;
        public float lastAngle;
        public Dictionary<TrafficWaypoint, float> ignoredWaypoints = new Dictionary<TrafficWaypoint, float>();

        private Vector3 tip;
        private Vector3 desiredWorldDirection;
        
        protected override void Start()
        {
            base.Start();
            chassisMeshRenderer = CarController.chassis.GetComponentInChildren<MeshRenderer>();
            // One centre ray plus ExtraVisionRays on each side; the centre sits at index
            // ExtraVisionRays, with left rays below it and right rays above.
            visionRays = new Ray[1 + ExtraVisionRays * 2];
        }

        protected override void Update()
        {
            base.Update();

            waypointsToRemove.Clear();
            foreach (var ignoredWaypoint in ignoredWaypoints)
            {
                if (Time.time - ignoredWaypoint.Value > 10)
                {
                    waypointsToRemove.Add(ignoredWaypoint.Key);
                }
            }

            // Removal happens in a second loop because the dictionary cannot be changed while it
            // is being enumerated.
            foreach (var remove in waypointsToRemove)
            {
                ignoredWaypoints.Remove(remove);
            }
        }

        protected override void Control()
        {
            base.Control();

            if (Parked)
            {
                return;
            }
            
            // Without a waypoint the car keeps its current heading, and SteeringInput is left as
            // it was.
            float desiredAngle = transform.eulerAngles.y;

            if (lastWaypoint)
            {
                float angleDifference = lastAngle - transform.eulerAngles.y;
                var lanePoint = lastWaypoint.ClosestLinePointToTarget(lastAngle, transform.position);
                var laneDiff = (lanePoint - transform.position);
                var laneDistance = laneDiff.sqrMagnitude;
                var maxSteerAngle = CarController.steerAngle;
                var targetPosition = (transform.position - lastWaypoint.transform.position).normalized;
                var targetAngle = Mathf.Atan2(targetPosition.x, targetPosition.z) * Mathf.Rad2Deg;
                var targetAngleDifference = targetAngle - lastAngle;
                // Wrapped into -180..180, so its sign tells the side of the lane the car is on.
                while (targetAngleDifference < -180)
                {
                    targetAngleDifference += 360;
                }
                while (targetAngleDifference > 180)
                {
                    targetAngleDifference -= 360;
                }
                // With d the squared distance to the lane line, this equals lastAngle minus the
                // side sign times maxSteer × (1 − e^(−d/4)). On the line the car holds the lane
                // heading; farther off, the offset nears maxSteer on the side opposite the car's
                // bearing from the waypoint. Example: maxSteer 30 and 2 units off give d 4 and
                // about 19 degrees.
                desiredAngle = (-Mathf.Sign(targetAngleDifference) * (maxSteerAngle - Mathf.Pow(2.71828f, -laneDistance / 4 + Mathf.Log(maxSteerAngle)))) + lastAngle;
                var currentAngle = transform.eulerAngles.y;
                var bias = Mathf.DeltaAngle(currentAngle, desiredAngle);
                
                // Steering is proportional to the heading error and saturates at full lock once
                // the error reaches maxSteer: an error of 15 with maxSteer 30 gives 0.5.
                SteeringInput = Mathf.Clamp01(Mathf.Abs(bias) / maxSteerAngle) * Mathf.Sign(bias);
            }
            
            desiredWorldDirection = new Vector3(Mathf.Sin(desiredAngle * Mathf.Deg2Rad), 0, Mathf.Cos(desiredAngle * Mathf.Deg2Rad));

            // Rays start at the front of the chassis mesh's world bounds, lowered by
            // VisionRayHeightOffset.
            tip = chassisMeshRenderer.bounds.center + transform.forward * chassisMeshRenderer.bounds.size.z / 2 + Vector3.down * VisionRayHeightOffset; 
            
            visionRays[ExtraVisionRays] = new Ray(tip, desiredWorldDirection);
            for (int i = 0; i < ExtraVisionRays; i++)
            {
                var offset = transform.right * VisionRayOffset * (i + 1);
                visionRays[ExtraVisionRays - i - 1] = new Ray(tip - offset, desiredWorldDirection);
                visionRays[ExtraVisionRays + i + 1] = new Ray(tip + offset, desiredWorldDirection);
            }

            // Brake time scales with the speed fraction, so vision distance grows with the square
            // of speed: MaxBrakeTime 2, maxspeed 20 and speed 10 give 1 second and 10 units plus
            // ExtraVisionDistance.
            var brakeTime = MaxBrakeTime * (CarController.speed/CarController.maxspeed);
            visionDistance = CarController.speed * brakeTime + ExtraVisionDistance;
            
            var vision = false;
            for (int i = 0; i < visionRays.Length; i++)
            {
                RaycastHit hitInfo;
                if (Physics.Raycast(visionRays[i], out hitInfo, visionDistance, VisionLayers))
                {
                    // Hits on this car's own colliders are ignored; any other hit, car or not,
                    // counts as an obstacle and stops the remaining rays.
                    var car = hitInfo.collider.GetComponentInParent<Car>();
                    if (car)
                    {
                        if (car != this)
                        {
                            vision = true;
                        }
                    }
                    else
                    {
                        vision = true;
                    }
                }

                if (vision)
                {
                    break;
                }
            }
            // Both inputs ease toward their target by 5 times deltaTime each frame; inside the
            // tolerance band around DesiredSpeed with a clear view, both ease to zero.
            if (!vision && CarController.speed < DesiredSpeed - DesiredSpeedTolerance)
            {
                GasInput = Mathf.Lerp(GasInput, 1, 5 * Time.deltaTime);
            }
            else
            {
                GasInput = Mathf.Lerp(GasInput, 0, 5 * Time.deltaTime);
            }

            if (vision || CarController.speed > DesiredSpeed + DesiredSpeedTolerance)
            {
                BrakeInput = Mathf.Lerp(BrakeInput, 1, 5 * Time.deltaTime);
            }
            else
            {
                BrakeInput = Mathf.Lerp(BrakeInput, 0, 5 * Time.deltaTime);
            }
        }

        public override void OnTriggerEnter(Collider collider)
        {
            base.OnTriggerEnter(collider);
            var waypoint = collider.GetComponentInChildren<TrafficWaypoint>();
            // Re-entering the current waypoint, or one still ignored, changes nothing.
            if (!waypoint || ignoredWaypoints.ContainsKey(waypoint) || lastWaypoint == waypoint)
            {
                return;
            }

            lastWaypoint = waypoint;
            var wayAngle = waypoint.Angles[Random.Range(0, waypoint.Angles.Length)];
            // lastAngle becomes an absolute yaw: the chosen heading plus the waypoint's own yaw.
            lastAngle = wayAngle.Angle + lastWaypoint.transform.eulerAngles.y;
            
            foreach (var ignoredWaypoint in wayAngle.WaypointsToIgnore)
            {
                if (ignoredWaypoints.ContainsKey(ignoredWaypoint))
                {
                    // Listed waypoints get the current time, restarting their 10 second ignore
                    // window.
                    ignoredWaypoints[ignoredWaypoint] = Time.time;
                }
                else
                {
                    ignoredWaypoints.Add(ignoredWaypoint, Time.time);
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(tip, tip + desiredWorldDirection * visionDistance);
        }
    }
}
