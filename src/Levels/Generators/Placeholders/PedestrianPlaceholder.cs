/*
 * Placeholder for a Pedestrian in a module. Its prefab is matched by name in PoolManager's
 * PedestrianPrefabs; when no name matches, it logs an error and disables itself, so Spawn does
 * nothing.
 */
using System;
using Crossing.Levels.Pedestrians;
using Crossing.Utility.Pools;
using UnityEngine;

namespace Crossing.Levels.Generators.Placeholders
{
    [Serializable]
    public class PedestrianPlaceholder : InModulePlaceholder
    {
        public PedestrianPlaceholder(Pedestrian pedestrian, InfiniteLevelModule module) : base(pedestrian.Name, module, pedestrian.transform)
        {
            // Takes the first pooled pedestrian whose Name equals this placeholder's Name.
            Pedestrian prefab = poolManager.PedestrianPrefabs.Find(c => c.Name == Name);
            if (!prefab)
            {
                Debug.LogError("Can't find pedestrian with name " + Name + " in pool.");
                Enabled = false;
                return;
            }

            Prefab = prefab.gameObject;
        }
    }
}
