// Stand-in for Unity's WheelCollider: a wheel on a car (a sphere of radius 0.5 at its object); the
// RCC stand-in drives the body itself, so this wheel takes no part in contacts or queries.
namespace UnityEngine
{
    public class WheelCollider : Collider
    {
        internal override PhysicsShape BuildShape()
        {
            return SphereShape(Vector3.zero, 0.5f);
        }

        internal override bool IsSolidShape
        {
            get { return false; }
        }
    }
}
