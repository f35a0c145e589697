// Stand-in for Unity's Rect: a 2D rectangle (x, y, width, height) with its size, centre and min/max edges.
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace UnityEngine
{
    [Serializable]
    [DataContract]
    public struct Rect : IEquatable<Rect>
    {
        [DataMember] private float m_XMin;
        [DataMember] private float m_YMin;
        [DataMember] private float m_Width;
        [DataMember] private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
            set { m_Width = value.x; m_Height = value.y; }
        }

        public Vector2 center
        {
            get { return new Vector2(m_XMin + m_Width / 2f, m_YMin + m_Height / 2f); }
            set { m_XMin = value.x - m_Width / 2f; m_YMin = value.y - m_Height / 2f; }
        }

        /// <summary>Left edge; setting it keeps the right edge where it was.</summary>
        public float xMin
        {
            // With a negative width this returns the lower edge and xMax the higher one, where
            // Unity's Rect returns x and x + width as they are. So for x 10 and width -4, setting
            // xMin to 8 gives width 2 here but -2 in Unity.
            get { return Mathf.Min(m_XMin, m_XMin + m_Width); }
            set { float oldXMax = xMax; m_XMin = value; m_Width = oldXMax - m_XMin; }
        }

        public float yMin
        {
            get { return Mathf.Min(m_YMin, m_YMin + m_Height); }
            set { float oldYMax = yMax; m_YMin = value; m_Height = oldYMax - m_YMin; }
        }

        public float xMax
        {
            get { return Mathf.Max(m_XMin, m_XMin + m_Width); }
            set { m_Width = value - m_XMin; }
        }

        public float yMax
        {
            get { return Mathf.Max(m_YMin, m_YMin + m_Height); }
            set { m_Height = value - m_YMin; }
        }

        public bool Equals(Rect other) { return x == other.x && y == other.y && width == other.width && height == other.height; }
        public override bool Equals(object other) { return other is Rect r && Equals(r); }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
