// Stand-in for Unity's ForceMode: how AddForce/AddTorque values turn into velocity change
// (force and acceleration act over the step, impulse and velocity change at once; acceleration
// and velocity change ignore mass).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5
    }
}
