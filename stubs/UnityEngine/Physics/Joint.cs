// Stand-in for Unity's Joint: ties this object's Rigidbody to a connected body (or to a point
// in the world when there is none) at an anchor; the physics step holds the bodies together and
// breaks the joint past breakForce / breakTorque, sending OnJointBreak(force) and destroying it.
namespace UnityEngine
{
    [RequireComponent(typeof(Rigidbody))]
    public class Joint : Component
    {
        private Rigidbody m_ConnectedBody;
        private float m_BreakForce = float.PositiveInfinity;
        private float m_BreakTorque = float.PositiveInfinity;
        private Vector3 m_Anchor = Vector3.zero;
        private Vector3 m_ConnectedAnchor = Vector3.zero;
        private bool m_AutoConfigureConnectedAnchor = true;

        // Set when the step first ties the bodies (again after a clone or a new connected body).
        internal bool configured;
        internal int configuredFor;
        internal Rigidbody configuredBody;
        /// <summary>This body's rotation relative to the connected body (or the world).</summary>
        internal Quaternion relativeRotation = Quaternion.identity;
        /// <summary>Instance id of the joint that broke (a clone of it has not broken).</summary>
        internal int brokenId;

        internal bool broken
        {
            get { return brokenId != 0 && brokenId == GetInstanceID(); }
        }

        public Rigidbody connectedBody
        {
            get { return m_ConnectedBody; }
            set { m_ConnectedBody = value; }
        }

        public float breakForce
        {
            get { return m_BreakForce; }
            set { m_BreakForce = value; }
        }

        public float breakTorque
        {
            get { return m_BreakTorque; }
            set { m_BreakTorque = value; }
        }

        /// <summary>Local to this object.</summary>
        public Vector3 anchor
        {
            get { return m_Anchor; }
            set { m_Anchor = value; }
        }

        /// <summary>
        /// Local to the connected body, or in world space without one. With
        /// autoConfigureConnectedAnchor it is set where the anchor is when the joint ties.
        /// </summary>
        public Vector3 connectedAnchor
        {
            get { return m_ConnectedAnchor; }
            set { m_ConnectedAnchor = value; }
        }

        public bool autoConfigureConnectedAnchor
        {
            get { return m_AutoConfigureConnectedAnchor; }
            set { m_AutoConfigureConnectedAnchor = value; }
        }

        /// <summary>Whether the joint also holds the relative rotation.</summary>
        internal virtual bool LocksRotation
        {
            get { return false; }
        }

        /// <summary>A spring pulls the anchors together instead of a rigid hold.</summary>
        internal virtual bool IsSpring
        {
            get { return false; }
        }
    }
}
