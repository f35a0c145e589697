/*
 * Aims a turret and barrel mounted on a Car at another car. FindTarget collects cars in range on
 * TargetMask that are not exploded, not too close and whose mesh is being rendered, then picks one
 * at random. LateUpdate drops a target that leaves range, explodes or stops rendering, searches
 * again, and eases the turret's yaw and the barrel's pitch toward angles computed in the chassis'
 * local space.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class TurretControl : BaseBehavior
    {
        public Transform Turret;
        public Transform Barrel;
        public float TurretSpeed;
        public float BarrelSpeed;
        public float TurretLimit;
        public float BarrelUpperLimit;
        public float BarrelLowerLimit;
        public float TargetMinRange;
        public float TargetMaxRange;
        public LayerMask TargetMask;
        public Car Target;

        private MeshRenderer targetMeshRenderer;
        private Car car;
        private float currentTurretAngle;
        private float desiredTurretAngle;
        private float currentBarrelAngle;
        private float desiredBarrelAngle;
        private List<Car> targets = new List<Car>();

        protected override void Awake()
        {
            base.Awake();
            car = GetComponent<Car>();
        }

        void FindTarget()
        {
            var cols = Physics.OverlapSphere(Turret.position, TargetMaxRange, TargetMask);
            // When nothing overlaps, or no candidate passes, Target keeps its previous value.
            if (cols.Length > 0)
            {
                targets.Clear();
                foreach (var col in cols)
                {
                    var targetCar = col.GetComponentInParent<Car>();
                    // Cars inside the minimum range are skipped too, as LateUpdate would drop them.
                    if (!targetCar || targetCar.Exploded || targetCar.Exploding ||
                        (Turret.position - targetCar.CarController.COM.position).sqrMagnitude < TargetMinRange * TargetMinRange)
                    {
                        continue;
                    }

                    var mesh = targetCar.GetComponentInChildren<MeshRenderer>();
                    if (!mesh.isVisible)
                    {
                        continue;
                    }
                    
                    targets.Add(targetCar);
                }

                if (targets.Count > 0)
                {
                    // A random candidate is chosen, not the nearest.
                    Target = targets[Random.Range(0, targets.Count)];
                    targetMeshRenderer = Target.GetComponentInChildren<MeshRenderer>();
                }
            }
        }

        void LateUpdate()
        {
            bool hasTarget = true;
            if (!Target)
            {
                hasTarget = false;
            }

            if (Target)
            {
                var targetDistanceSqr = (Turret.position - Target.CarController.COM.position).sqrMagnitude;
                if (targetDistanceSqr > TargetMaxRange * TargetMaxRange || targetDistanceSqr < TargetMinRange * TargetMinRange ||
                    Target.Exploded || Target.Exploding || !targetMeshRenderer.isVisible)
                {
                    hasTarget = false;
                }
            }

            // A search also zeroes the desired angles, so even when FindTarget finds a new car
            // this frame, aiming starts only next frame and the turret eases toward rest
            // meanwhile. If no valid car is found, the stale Target stays and the search repeats
            // every frame.
            if (!hasTarget)
            {
                FindTarget();
                desiredTurretAngle = 0;
                desiredBarrelAngle = 0;
            }

            if (Target)
            {
                if (hasTarget)
                {
                    var localTarget = car.CarController.chassis.transform.InverseTransformPoint(Target.CarController.COM.position);

                    var localDirection = (localTarget - Turret.localPosition).normalized;
                    // Yaw comes from the target's position in chassis space, with 0 meaning
                    // straight ahead along +Z, clamped to plus or minus TurretLimit.
                    desiredTurretAngle = Mathf.Atan2(localTarget.x, localTarget.z) * Mathf.Rad2Deg;
                    desiredTurretAngle = Mathf.Clamp(desiredTurretAngle, -TurretLimit, TurretLimit);
                    // Pitch is the arcsine of the vertical part of the unit direction from the
                    // turret; the lower limit is negated, so it is entered as a positive number of
                    // degrees.
                    desiredBarrelAngle = Mathf.Asin(localDirection.y) * Mathf.Rad2Deg;
                    desiredBarrelAngle = Mathf.Clamp(desiredBarrelAngle, -BarrelLowerLimit, BarrelUpperLimit);
                }
            }

            var desiredQuaternion = Quaternion.AngleAxis(desiredTurretAngle, Vector3.up);
            // Slerp by speed times deltaTime covers a fixed fraction of the remaining angle each
            // frame: TurretSpeed 5 at 0.02 s covers 10%.
            Turret.localRotation = Quaternion.Slerp(Turret.localRotation, desiredQuaternion, TurretSpeed * Time.deltaTime);
            
            var desiredBarrelQuaternion = Quaternion.AngleAxis(desiredBarrelAngle, Vector3.right);
            Barrel.localRotation = Quaternion.Slerp(Barrel.localRotation, desiredBarrelQuaternion, BarrelSpeed * Time.deltaTime);
        }

        void OnDrawGizmos()
        {
            // The line runs along the barrel's negative forward axis.
            Gizmos.DrawLine(Barrel.position, Barrel.position - Barrel.forward * TargetMaxRange);
        }
    }
}
