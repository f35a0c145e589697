// Stand-in for Unity's Ray: an origin and a unit direction, for raycasts.
using System;
using System.Runtime.Serialization;

namespace UnityEngine
{
    [Serializable]
    [DataContract]
    public struct Ray
    {
        [DataMember] private Vector3 m_Origin;
        [DataMember] private Vector3 m_Direction;

        /// <summary>The direction is stored normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }

        public override string ToString()
        {
            return "Origin: " + m_Origin.ToString() + ", Dir: " + m_Direction.ToString();
        }
    }
}
