/*
 * Pools the city level's module prefabs so modules can be reused instead of created and destroyed.
 * Start builds one FastPool per module listed by CityLevelGenerator.CityInstance, keyed by the
 * prefab's GameObject and parented under the generator's ModuleParent. Spawn and Despawn go
 * through the matching pool, and fall back to plain Instantiate and Destroy for prefabs that have
 * no pool. OnDestroy clears every pool's cache and releases the static Instance.
 */
using Crossing.Cameras;
using Crossing.Levels.Generators;
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Crossing.Levels.Pools
{
    /// <summary>
    /// Manages infinite level modules.
    /// </summary>
    public class CityModulePoolManager : BaseBehavior
    {
        /// <summary>
        /// Keyed by prefab GameObject and null until Start runs, so Spawn and Despawn must not be
        /// called before then.
        /// </summary>
        public Dictionary<GameObject, FastPool> ModulePools;
        private CityLevelGenerator generator;
        public static CityModulePoolManager Instance;

        protected override void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            generator = CityLevelGenerator.CityInstance;
            ModulePools = new Dictionary<GameObject, FastPool>();
            // Dictionary.Add throws on a repeated key, so each module may appear only once in
            // generator.Modules.
            foreach (CityLevelModule module in generator.Modules)
            {
                FastPool modulePool = new FastPool(
                    module.gameObject,
                    generator.ModuleParent,
                    false,
                    3,
                    5);
                modulePool.Init(generator.ModuleParent);
                ModulePools.Add(module.gameObject, modulePool);
            }
        }

        public GameObject Spawn(CityLevelModule modulePrefab, Vector3 position, Quaternion rotation)
        {
            if (ModulePools.ContainsKey(modulePrefab.gameObject))
            {
                return ModulePools[modulePrefab.gameObject].FastInstantiate(position, rotation, null).gameObject;
            }
            else
            {
                return Instantiate(modulePrefab.gameObject);
            }
        }

        public void Despawn(CityLevelModule moduleInstance)
        {
            if (ModulePools.ContainsKey(moduleInstance.Prefab))
            {
                ModulePools[moduleInstance.Prefab.gameObject].FastDestroy(moduleInstance);
            }
            else
            {
                Destroy(moduleInstance.gameObject);
            }
        }

        public void OnDestroy()
        {
            if (ModulePools != null)
            {
                foreach (var pool in ModulePools)
                {
                    pool.Value.ClearCache();
                }
                ModulePools.Clear();
            }
            if (Instance == this)
            {
                Instance = null;
            }      
        }
    }
}
