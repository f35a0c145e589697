/*
 * Marks a point cars steer through, with one or more headings relative to the waypoint's own yaw.
 * WaypointCar picks one of the Angles on trigger entry, steers toward the line this helper
 * returns, and puts the chosen entry's WaypointsToIgnore on a timed ignore list. The gizmo draws
 * up to three of the headings.
 */
using System;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class TrafficWaypoint : MonoBehaviour
    {
        [Serializable]
        public class WaypointAngle
        {
            public float Angle;
            public TrafficWaypoint[] WaypointsToIgnore;
        }

        public WaypointAngle[] Angles;

        /// <summary>
        /// Projects target onto the horizontal line through the waypoint at absoluteAngle degrees,
        /// measured from +Z toward +X. The direction has unit length, so dot is the signed distance
        /// along it. Example: a waypoint at the origin, angle 90 and target (3,5,4) give direction
        /// (1,0,0), dot 3 and result (3,0,0); y is always 0.
        /// </summary>
        public Vector3 ClosestLinePointToTarget(float absoluteAngle, Vector3 target)
        {
            float angle = absoluteAngle * Mathf.Deg2Rad;

            Vector3 lineStart = new Vector3(transform.position.x, 0, transform.position.z);
            Vector3 lineEnd = new Vector3(transform.position.x + Mathf.Sin(angle), 0, transform.position.z + Mathf.Cos(angle));

            var point = new Vector3(target.x - lineStart.x, 0, target.z - lineStart.z);
            var lineDirection = new Vector3(lineEnd.x - lineStart.x, 0, lineEnd.z - lineStart.z);
            float dot = point.x * lineDirection.x + point.z * lineDirection.z;
            return new Vector3(lineStart.x + lineDirection.x * dot, 0, lineStart.z + lineDirection.z * dot);
        }

        private void OnDrawGizmos()
        {
            if (Angles == null)
            {
                return;
            }
            
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireCube(transform.position, Vector3.one * 0.5f);

            if (Angles.Length > 0)
            {
                // Each heading is drawn 5 units long, and entries past the third are not drawn.
                float angle = ((transform.eulerAngles.y + Angles[0].Angle) * Mathf.Deg2Rad);
                var desiredWorldDirection = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 5;
                Gizmos.color = Color.yellow;
                Gizmos.DrawRay(transform.position, desiredWorldDirection);
            }
            
            if (Angles.Length > 1)
            {
                float angle = ((transform.eulerAngles.y + Angles[1].Angle) * Mathf.Deg2Rad);
                var desiredWorldDirection = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 5;
                Gizmos.color = Color.yellow;
                Gizmos.DrawRay(transform.position, desiredWorldDirection);
            }
            
            if (Angles.Length > 2)
            {
                float angle = ((transform.eulerAngles.y + Angles[2].Angle) * Mathf.Deg2Rad);
                var desiredWorldDirection = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 5;
                Gizmos.color = Color.yellow;
                Gizmos.DrawRay(transform.position, desiredWorldDirection);
            }
        }
    }
}
