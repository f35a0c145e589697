/*
 * Stands in for a car. Spawn finds the prefab in PoolManager.CarPrefabs whose Name matches this
 * placeholder's Name, instantiates a copy with this object's position, rotation, scale and parent,
 * and stores it in Instance. Despawn destroys that copy.
 */
using System;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Places a car when requested by the PoolManager.
    /// </summary>
    public class CarPlaceholder : PooledObjectPlaceholder
    {
        public override void Spawn()
        {
            // Unity's overloaded == reports destroyed objects as null, so a placeholder that is
            // already destroyed does nothing.
            if (this == null)
            {
                return;
            }
            Levels.Traffic.Car prefab = PoolManager.Instance.CarPrefabs.Find(c => c.Name == Name);
            if (!prefab)
            {
                UnityEngine.Debug.LogError("Can't find car with name " + Name + " in pool.", PoolManager.Instance);
                // An unknown name logs an error and removes the placeholder itself.
                UnityEngine.Object.Destroy(gameObject);
                return;
            }
            Instance = UnityEngine.Object.Instantiate(prefab.gameObject);
            Instance.name = prefab.name;
            Instance.transform.position = transform.position;
            Instance.transform.rotation = transform.rotation;
            Instance.transform.localScale = transform.localScale;
            Instance.transform.parent = transform.parent;
        }

        public override void Despawn()
        {
            if (this == null || Instance == null)
            {
                return;
            }
            UnityEngine.Object.Destroy(Instance);
        }
    }
}
