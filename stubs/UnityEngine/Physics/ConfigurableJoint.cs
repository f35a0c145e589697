// Stand-in for Unity's ConfigurableJoint: simulated with every motion locked, holding its body in
// place against the connected body (or the world) until it breaks.
namespace UnityEngine
{
    public class ConfigurableJoint : Joint
    {
        internal override bool LocksRotation
        {
            get { return true; }
        }
    }
}
