/*
 * Placeholder for a Powerup in a module. Its prefab is matched by name in PoolManager's
 * PowerupPrefabs; when no name matches, it logs an error and disables itself, so Spawn does
 * nothing.
 */
using System;
using Crossing.Levels.Powerups;
using Crossing.Utility.Pools;
using UnityEngine;

namespace Crossing.Levels.Generators.Placeholders
{
    [Serializable]
    public class PowerupPlaceholder : InModulePlaceholder
    {
        public PowerupPlaceholder(Powerup powerup, InfiniteLevelModule module) : base(powerup.Name, module, powerup.transform)
        {
            // Takes the first pooled powerup whose Name equals this placeholder's Name.
            Powerup prefab = poolManager.PowerupPrefabs.Find(c => c.Name == Name);
            if (!prefab)
            {
                Debug.LogError("Can't find powerup with name " + Name + " in pool.");
                Enabled = false;
                return;
            }
            
            Prefab = prefab.gameObject;
        }
    }
}
