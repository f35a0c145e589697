// Stand-in for Unity's QueryTriggerInteraction: whether a ray or overlap query reports trigger
// colliders (UseGlobal follows Physics.queriesHitTriggers).
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Collide = 2
    }
}
