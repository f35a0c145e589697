/*
 * Placeholder for a Prop, with its prefab matched by name in PoolManager's PropPrefabs. Unlike the
 * base class, Setup poses the prefab itself before cloning it, so the copy exists at its target
 * pose from the moment it is created, and then restores the prefab's pose.
 */
using System;
using Crossing.Levels.Props;
using Crossing.Utility.Pools;
using UnityEngine;

namespace Crossing.Levels.Generators.Placeholders
{
    [Serializable]
    public class PropPlaceholder : InModulePlaceholder
    {
        public PropPlaceholder(Prop prop, InfiniteLevelModule module) : base(prop.Name, module, prop.transform)
        {
            Prop prefab = poolManager.PropPrefabs.Find(c => c.Name == Name);
            if (!prefab)
            {
                Debug.LogError("Can't find prop with name " + Name + " in pool.");
                Enabled = false;
                return;
            }

            Prefab = prefab.gameObject;
        }

        public override void Setup()
        {
            // set prefab to target transform, instantiate prefab, reset prefab transform
            Vector3 lastPos = Prefab.transform.position;
            Quaternion lastRot = Prefab.transform.rotation;
            Vector3 lastScale = Prefab.transform.localScale;

            // The same module-space mapping as the base Setup, applied to the prefab instead of
            // the clone.
            Prefab.transform.position = module.transform.TransformPoint(Position);
            Prefab.transform.rotation = module.transform.rotation * Rotation;
            Prefab.transform.localScale = LocalScale;

            // Instantiate copies the prefab's current pose, so the clone never sits at the
            // prefab's own position.
            instance = UnityEngine.Object.Instantiate(Prefab.gameObject);
            instance.name = Prefab.name;
            instance.transform.parent = LevelGenerator.Instance.PlaceholderParent;

            // Without this restore, the shared prefab would keep this placement for every later
            // clone and every other user of it.
            Prefab.transform.position = lastPos;
            Prefab.transform.rotation = lastRot;
            Prefab.transform.localScale = lastScale;
        }
    }
}
