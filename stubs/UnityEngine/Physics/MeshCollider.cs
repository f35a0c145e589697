// Stand-in for Unity's MeshCollider: simulated as the box of its mesh's bounds, or a unit box
// when it has no mesh.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        internal override PhysicsShape BuildShape()
        {
            if (m_SharedMesh != null)
            {
                Bounds b = m_SharedMesh.bounds;
                return BoxShape(b.center, b.size);
            }
            return BoxShape(Vector3.zero, Vector3.one);
        }
    }
}
