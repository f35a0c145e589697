// Stand-in for Unity's SpringJoint: pulls the anchors together with a spring and a damper when
// they are farther apart than maxDistance or closer than minDistance.
namespace UnityEngine
{
    public class SpringJoint : Joint
    {
        private float m_Spring = 10f;
        private float m_Damper = 0.2f;
        private float m_MinDistance;
        private float m_MaxDistance;

        public float spring
        {
            get { return m_Spring; }
            set { m_Spring = value; }
        }

        public float damper
        {
            get { return m_Damper; }
            set { m_Damper = value; }
        }

        public float minDistance
        {
            get { return m_MinDistance; }
            set { m_MinDistance = value; }
        }

        public float maxDistance
        {
            get { return m_MaxDistance; }
            set { m_MaxDistance = value; }
        }

        internal override bool IsSpring
        {
            get { return true; }
        }
    }
}
