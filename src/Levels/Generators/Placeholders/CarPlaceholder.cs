/*
 * Placeholder for a Car in a module. Its prefab is resolved by matching the car's name in
 * PoolManager's CarPrefabs; with no match it logs and disables itself.
 */
using System;
using Crossing.Levels.Traffic;
using Crossing.Utility.Pools;
using UnityEngine;

namespace Crossing.Levels.Generators.Placeholders
{
    [Serializable]
    public class CarPlaceholder : InModulePlaceholder
    {
        public CarPlaceholder(Car car, InfiniteLevelModule module) : base(car.Name, module, car.transform)
        {
            // Takes the first pooled car whose Name equals the name passed to the base.
            Car prefab = poolManager.CarPrefabs.Find(c => c.Name == Name);
            if (!prefab)
            {
                Debug.LogError("Can't find car with name " + Name + " in pool.");
                Enabled = false;
                return;
            }

            Prefab = prefab.gameObject;
        }
    }
}
