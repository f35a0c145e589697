// Stand-in for Unity's WheelCollider: a wheel's place on a car (centre and radius); the RCC
// stand-in drives the body itself, so this wheel takes no part in contacts or queries.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            return SphereShape(m_Center, m_Radius);
        }

        internal override bool IsSolidShape
        {
            get { return false; }
        }
    }
}
