/*
 * Drives an AI traffic car. Each control step casts a box ahead of the car, estimates how long it
 * will take to close to a safe gap behind whatever it sees, and smoothly blends gas, brake and
 * handbrake from that estimate. Control runs Vision first and then reads the fields Vision just
 * refreshed. Awake fixes a random safe gap for each car. OnDrawGizmos draws the swept vision
 * volume in play mode.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic {

    public class NormalCar : TrafficCar {
        [FullInspector.InspectorCategory("Vision")]
        public LayerMask VisionLayers;
        [FullInspector.InspectorCategory("Vision")]
        public float VisionDistance;
        [FullInspector.InspectorCategory("Vision")]
        public Vector3 VisionBoxSize;
        [FullInspector.InspectorCategory("Vision")]
        public Vector3 VisionBoxCenter;

        [FullInspector.InspectorCategory("Driving")]
        public float MaxBrakeTime;
        [FullInspector.InspectorCategory("Driving")]
        public float MinSafeDistance;
        [FullInspector.InspectorCategory("Driving")]
        public float MaxSafeDistance;

        [FullInspector.InspectorCategory("Debug")]
        public GameObject Obstacle;
        [FullInspector.InspectorCategory("Debug")]
        public float ObstacleDistance;
        [FullInspector.InspectorCategory("Debug")]
        public float ObstacleRelativeSpeed;

        private float gas;
        private float brake;
        private float handbrake;
        /// <summary>
        /// Gap in metres this car tries to keep to an obstacle; fixed once in Awake.
        /// </summary>
        private float safeDistance;

        protected override void Awake() {
            base.Awake();

            // Each car rolls its own gap, so different cars start braking at different distances.
            safeDistance = Random.Range(MinSafeDistance, MaxSafeDistance);
        }

        private void Vision() {
            Vector3 origin = CarController.chassis.transform.TransformPoint(VisionBoxCenter);
            // Reset on every call. With no hit, ObstacleDistance stays float.MaxValue, so safeTime
            // in Control becomes huge and the car accelerates.
            ObstacleDistance = float.MaxValue;
            Obstacle = null;
            ObstacleRelativeSpeed = 0f;

            RaycastHit hit;
            // BoxCast takes half extents, hence the halving. The box is oriented with the car and
            // swept along its forward direction for VisionDistance.
            if (Physics.BoxCast(origin, VisionBoxSize / 2, transform.forward, out hit, transform.rotation, VisionDistance, VisionLayers)) {
                Obstacle = hit.collider.gameObject;
                ObstacleDistance = hit.distance;

                Car car = Obstacle.GetComponentInParent<Car>();
                if (car) {
                    // Relative speed is the other car's velocity projected onto this car's
                    // direction of travel, so a car ahead driving the same way reduces the closing
                    // speed. A non-car obstacle keeps 0.
                    ObstacleRelativeSpeed = Vector3.Dot(Rigidbody.velocity.normalized, car.Rigidbody.velocity);
                }
            }
        }

        protected override void Control() {
            base.Control();
            if (Crashed) return;

            Vision();

            // Seconds until the car is inside safeDistance at the current closing speed. Example:
            // distance 20, safeDistance 5, own speed 10, obstacle speed 4 gives 15 / 6 = 2.5 s. A
            // closing speed of zero or less makes the divisor 0, which gives infinity (or negative
            // infinity if already inside the gap).
            float safeTime = (ObstacleDistance - safeDistance) / Mathf.Max(0, Rigidbody.velocity.magnitude - ObstacleRelativeSpeed);
            // Allowed reaction time grows with speed. At half of maxspeed with MaxBrakeTime 2, it
            // is 1 s.
            float maxBrakeTime = (CarController.speed / CarController.maxspeed) * MaxBrakeTime;

            // The inputs ease toward 0 or 1 instead of switching. Braking eases at twice the rate
            // of gas, so it reacts faster. With safeTime 2.5 s and maxBrakeTime 1 s, the target is
            // full gas and no brake.
            gas = Mathf.Lerp(gas, safeTime > maxBrakeTime ? 1 : 0, 10f * Time.deltaTime);
            brake = Mathf.Lerp(brake, safeTime < maxBrakeTime ? 1 : 0, 20f * Time.deltaTime);
            // The handbrake engages only when safeTime is below a quarter of the allowed reaction
            // time, which marks an imminent collision.
            handbrake = Mathf.Lerp(handbrake, safeTime < maxBrakeTime / 4 ? 1 : 0, 20f * Time.deltaTime);
            GasInput = gas;
            BrakeInput = brake;
            HandbrakeInput = handbrake;
        }

        private void OnDrawGizmos() {
            if (!Application.isPlaying) return;

            Vector3 c = VisionBoxCenter;
            Vector3 s = VisionBoxSize / 2;
            Vector3 p1 = transform.TransformPoint(c + new Vector3(s.x, s.y, -s.z));

            // Lines start on the back face of the box, so they cover the cast distance plus the
            // box depth.
            Vector3 p2 = p1 + transform.forward * (VisionDistance + VisionBoxSize.z);
            Gizmos.DrawLine(p1, p2);

            Vector3 p3 = transform.TransformPoint(c + new Vector3(-s.x, s.y, -s.z));

            Vector3 p4 = p3 + transform.forward * (VisionDistance + VisionBoxSize.z);
            Gizmos.DrawLine(p3, p4);

            Vector3 p5 = transform.TransformPoint(c + new Vector3(s.x, -s.y, -s.z));

            Vector3 p6 = p5 + transform.forward * (VisionDistance + VisionBoxSize.z);
            Gizmos.DrawLine(p5, p6);

            Vector3 p7 = transform.TransformPoint(c + new Vector3(-s.x, -s.y, -s.z));

            Vector3 p8 = p7 + transform.forward * (VisionDistance + VisionBoxSize.z);
            Gizmos.DrawLine(p7, p8);

            // The red line marks the obstacle seen in the latest Vision call.
            if (Obstacle) {
                Gizmos.color = Color.red;
                Gizmos.DrawLine(transform.position, Obstacle.transform.position);
            }
        }
    }
}
