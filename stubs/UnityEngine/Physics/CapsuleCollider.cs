// Stand-in for Unity's CapsuleCollider: a capsule (centre, radius, height, direction 0=X 1=Y
// 2=Z), simulated as the box that encloses it.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private float m_Radius = 0.5f;
        private float m_Height = 2f;
        private int m_Direction = 1;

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

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        public int direction
        {
            get { return m_Direction; }
            set { m_Direction = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            float d = 2f * m_Radius;
            Vector3 size = new Vector3(d, d, d);
            size[Mathf.Clamp(m_Direction, 0, 2)] = Mathf.Max(m_Height, d);
            return BoxShape(m_Center, size);
        }
    }
}
