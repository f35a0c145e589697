// Stand-in for Unity's Mesh: a blank mesh that keeps only its local bounding box (the
// MeshCollider stand-in collides with that box).
using UnityEngine;

namespace UnityEngine
{
    /// <summary>A mesh without vertices; only its local bounds are kept.</summary>
    public sealed class Mesh : Object
    {
        private Bounds meshBounds;

        /// <summary>An empty mesh: bounds of zero size at the origin.</summary>
        public Mesh()
        {
        }

        /// <summary>The mesh's box in its own space.</summary>
        public Bounds bounds
        {
            get { return meshBounds; }
            set { meshBounds = value; }
        }
    }
}
