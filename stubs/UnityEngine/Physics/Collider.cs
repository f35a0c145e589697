// Stand-in for Unity's Collider: the base of every collider shape; it can be enabled, be a
// trigger, report the Rigidbody it belongs to (the nearest one up the hierarchy), and gives the
// physics step its world-space box or sphere.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool m_Enabled = true;
        private bool m_IsTrigger;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        /// <summary>The shape in world space: a unit box unless a subclass says otherwise.</summary>
        internal virtual PhysicsShape BuildShape()
        {
            return BoxShape(Vector3.zero, Vector3.one);
        }

        /// <summary>Whether the physics step puts this collider in contact tests and queries.</summary>
        internal virtual bool IsSolidShape
        {
            get { return true; }
        }

        internal PhysicsShape BoxShape(Vector3 localCenter, Vector3 localSize)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Vector3 half = Vector3.Scale(localSize, s) * 0.5f;
            PhysicsShape shape = PhysicsShape.Box(t.TransformPoint(localCenter), t.rotation, half);
            shape.collider = this;
            return shape;
        }

        internal PhysicsShape SphereShape(Vector3 localCenter, float localRadius)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            PhysicsShape shape = PhysicsShape.Sphere(t.TransformPoint(localCenter), localRadius * scale);
            shape.collider = this;
            return shape;
        }
    }
}
