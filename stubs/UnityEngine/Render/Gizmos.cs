// Stand-in for Unity's Gizmos: editor scene-view drawing. Keeps the colour; the draw calls show
// nothing, as in a player build where no scene view exists.
using UnityEngine;

namespace UnityEngine
{
    /// <summary>Scene-view debug drawing; there is no scene view here, so nothing is drawn.</summary>
    public static class Gizmos
    {
        private static Color gizmoColor = Color.white;

        /// <summary>Colour for the following draw calls.</summary>
        public static Color color
        {
            get { return gizmoColor; }
            set { gizmoColor = value; }
        }

        /// <summary>Line from one point to another (not shown: no scene view).</summary>
        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        /// <summary>Line from a point along a direction (not shown: no scene view).</summary>
        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        /// <summary>Solid sphere (not shown: no scene view).</summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }

        /// <summary>Wire box (not shown: no scene view).</summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
