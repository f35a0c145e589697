// Stand-in for Unity's Collision: what OnCollisionEnter/Stay/Exit receive — the other body or
// collider, the contact points and the relative velocity of the other side.
namespace UnityEngine
{
    public class Collision
    {
        internal Collider m_Collider;
        internal Rigidbody m_Rigidbody;
        internal ContactPoint[] m_Contacts = new ContactPoint[0];
        internal Vector3 m_RelativeVelocity;

        /// <summary>The other collider (the first one touched, for a body with several).</summary>
        public Collider collider
        {
            get { return m_Collider; }
        }

        /// <summary>The other Rigidbody, or null for a static collider.</summary>
        public Rigidbody rigidbody
        {
            get { return m_Rigidbody; }
        }

        /// <summary>The other body's object, or the other collider's when it has no body.</summary>
        public GameObject gameObject
        {
            get { return m_Rigidbody != null ? m_Rigidbody.gameObject : (m_Collider != null ? m_Collider.gameObject : null); }
        }

        public ContactPoint[] contacts
        {
            get { return m_Contacts; }
        }

        /// <summary>Velocity of the other side relative to this one, before the contact.</summary>
        public Vector3 relativeVelocity
        {
            get { return m_RelativeVelocity; }
        }
    }
}
