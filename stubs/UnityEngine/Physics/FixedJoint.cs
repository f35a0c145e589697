// Stand-in for Unity's FixedJoint: holds the two bodies in the relative pose they had when joined.
namespace UnityEngine
{
    public class FixedJoint : Joint
    {
        internal override bool LocksRotation
        {
            get { return true; }
        }
    }
}
