// Stand-in for Unity's Rigidbody: a body that the fixed physics step moves by its velocity,
// gravity, drag and the forces and torques added since the last step, and that contacts and
// joints push around; kinematic bodies are moved only by their transform or MovePosition.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        private Vector3 m_Velocity;
        private Vector3 m_AngularVelocity;
        private float m_Mass = 1f;
        private float m_Drag;
        private float m_AngularDrag = 0.05f;
        private bool m_UseGravity = true;
        private bool m_IsKinematic;
        private bool m_DetectCollisions = true;
        private Vector3 m_CenterOfMass;
        private bool m_CenterOfMassSet;
        internal Vector3 autoCenterOfMass;

        /// <summary>Unity's default cap on spin, in radians per second.</summary>
        internal const float MaxAngularVelocity = 7f;

        // Added since the last step: per-second rates (Force/Acceleration) and one-off
        // changes (Impulse/VelocityChange). Angular "Inertia" parts are divided by the inertia.
        internal Vector3 pendingAccel;
        internal Vector3 pendingDeltaV;
        internal Vector3 pendingTorque;
        internal Vector3 pendingAngAccel;
        internal Vector3 pendingAngImpulse;
        internal Vector3 pendingAngDeltaV;

        internal bool hasMovePosition;
        internal Vector3 movePosition;
        internal bool hasMoveRotation;
        internal Quaternion moveRotation;

        /// <summary>Velocity of a kinematic body from its motion over the last step.</summary>
        internal Vector3 kinematicVelocity;
        internal Vector3 lastStepPosition;
        internal bool hasLastStepPosition;
        internal int lastStepOwner;
        internal int lastStepIndex;

        public Vector3 velocity
        {
            get { return m_Velocity; }
            set { m_Velocity = value; }
        }

        /// <summary>Radians per second, in world space.</summary>
        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = value; }
        }

        public float mass
        {
            get { return m_Mass; }
            set { m_Mass = Mathf.Max(value, 1e-7f); }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = Mathf.Max(value, 0f); }
        }

        public float angularDrag
        {
            get { return m_AngularDrag; }
            set { m_AngularDrag = Mathf.Max(value, 0f); }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        /// <summary>When false, the body's colliders touch nothing (queries still see them).</summary>
        public bool detectCollisions
        {
            get { return m_DetectCollisions; }
            set { m_DetectCollisions = value; }
        }

        /// <summary>
        /// Local to the body's transform (unscaled). Until it is set, the centre of the body's
        /// colliders by volume, as the physics step last found it.
        /// </summary>
        public Vector3 centerOfMass
        {
            get { return m_CenterOfMassSet ? m_CenterOfMass : autoCenterOfMass; }
            set
            {
                m_CenterOfMass = value;
                m_CenterOfMassSet = true;
            }
        }

        public Vector3 worldCenterOfMass
        {
            get { return transform.position + transform.rotation * centerOfMass; }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingAccel += force / m_Mass;
                    break;
                case ForceMode.Acceleration:
                    pendingAccel += force;
                    break;
                case ForceMode.Impulse:
                    pendingDeltaV += force / m_Mass;
                    break;
                default:
                    pendingDeltaV += force;
                    break;
            }
        }

        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            AddForce(transform.rotation * force, mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            switch (mode)
            {
                case ForceMode.Force:
                    pendingTorque += torque;
                    break;
                case ForceMode.Acceleration:
                    pendingAngAccel += torque;
                    break;
                case ForceMode.Impulse:
                    pendingAngImpulse += torque;
                    break;
                default:
                    pendingAngDeltaV += torque;
                    break;
            }
        }

        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            AddTorque(transform.rotation * torque, mode);
        }

        public void AddRelativeTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddRelativeTorque(new Vector3(x, y, z), mode);
        }

        /// <summary>The force, plus the torque it makes about the centre of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
        }

        /// <summary>
        /// Pushes the body away from an explosion centre lowered by upwardsModifier; the force
        /// fades linearly to zero at the radius (a radius of 0 means no fading and no limit).
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 com = worldCenterOfMass;
            float distance = Vector3.Distance(com, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius)
            {
                return;
            }
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 dir = com - from;
            dir = dir.sqrMagnitude > 1e-12f ? dir.normalized : Vector3.up;
            float scale = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(dir * (explosionForce * scale), mode);
        }

        /// <summary>Moves the body to the position in the next physics step.</summary>
        public void MovePosition(Vector3 position)
        {
            hasMovePosition = true;
            movePosition = position;
        }

        /// <summary>Turns the body to the rotation in the next physics step.</summary>
        public void MoveRotation(Quaternion rot)
        {
            hasMoveRotation = true;
            moveRotation = rot;
        }

        /// <summary>World velocity of a point moving with the body.</summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            Vector3 v = m_IsKinematic ? kinematicVelocity : m_Velocity;
            return v + Vector3.Cross(m_AngularVelocity, worldPoint - worldCenterOfMass);
        }

        internal void ClearPending()
        {
            pendingAccel = Vector3.zero;
            pendingDeltaV = Vector3.zero;
            pendingTorque = Vector3.zero;
            pendingAngAccel = Vector3.zero;
            pendingAngImpulse = Vector3.zero;
            pendingAngDeltaV = Vector3.zero;
        }

        internal float InverseMass
        {
            get { return m_IsKinematic ? 0f : 1f / m_Mass; }
        }

        /// <summary>Velocity of the body's centre for contacts and joints.</summary>
        internal Vector3 SolverVelocity
        {
            get { return m_IsKinematic ? kinematicVelocity : m_Velocity; }
        }
    }
}
