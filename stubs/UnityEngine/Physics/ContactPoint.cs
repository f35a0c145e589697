// Stand-in for Unity's ContactPoint: one point of a contact, with the normal pointing toward
// the object that receives the collision message.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal Vector3 m_Point;
        internal Vector3 m_Normal;

        public Vector3 point
        {
            get { return m_Point; }
        }

        public Vector3 normal
        {
            get { return m_Normal; }
        }
    }
}
