// Stand-in for Unity's BoxCollider: an oriented box given by a local centre and size.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        private Vector3 m_Center = Vector3.zero;
        private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            return BoxShape(m_Center, m_Size);
        }
    }
}
