// Stand-in for Unity's SphereCollider: a sphere given by a local centre and radius (scaled by
// the largest axis of the object's scale).
namespace UnityEngine
{
    public class SphereCollider : Collider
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
    }
}
