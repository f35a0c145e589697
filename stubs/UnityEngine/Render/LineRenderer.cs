// Stand-in for Unity's LineRenderer: keeps its points and start colour; draws nothing.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A line through a list of points. A new one has two points, as in Unity.</summary>
    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[] { Vector3.zero, new Vector3(0f, 0f, 1f) };
        private Color lineStartColor = Color.white;

        /// <summary>Number of points; growing keeps the old ones and adds zero points.</summary>
        public int positionCount
        {
            get { return points.Length; }
            set
            {
                Vector3[] resized = new Vector3[Mathf.Max(0, value)];
                for (int i = 0; i < resized.Length && i < points.Length; i++)
                {
                    resized[i] = points[i];
                }
                points = resized;
            }
        }

        /// <summary>Colour at the start of the line.</summary>
        public Color startColor
        {
            get { return lineStartColor; }
            set { lineStartColor = value; }
        }

        /// <summary>Copies the first <see cref="positionCount"/> points from the array.</summary>
        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < points.Length && i < positions.Length; i++)
            {
                points[i] = positions[i];
            }
        }
    }
}
