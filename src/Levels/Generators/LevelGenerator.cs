/*
 * Behaviour with a static Instance and the parent transforms for spawned content. Placeholders
 * parent their instances under PlaceholderParent.
 */
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class LevelGenerator : BaseBehavior
    {
        public static LevelGenerator Instance;

        [InspectorCategory("Setup")] public Transform ModuleParent;
        [InspectorCategory("Setup")] public Transform TrafficParent;
        [InspectorCategory("Setup")] public Transform PlaceholderParent;
        [InspectorCategory("Setup")] public Transform PoliceParent;
    }
}
