/*
 * Pools the module prefabs used by the infinite level generator. Start collects the distinct
 * modules from every part of InfiniteLevelGenerator.InfiniteInstance and builds one FastPool per
 * prefab under the generator's ModuleParent. Spawn takes an instance from the matching pool, or
 * instantiates one when no pool exists, and raises the module's OnSpawn at the end of the frame.
 * Despawn raises OnDespawn before returning the module to its pool or destroying it.
 * ChunkedDespawn spreads the deactivation of a module's transforms over several frames before
 * pooling it.
 */
using Crossing.Cameras;
using Crossing.Levels.Generators;
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crossing.Utility.Pools
{
    /// <summary>
    /// Manages infinite level modules.
    /// </summary>
    public class InfiniteModulePoolManager : BaseBehavior
    {
        public Dictionary<GameObject, FastPool> ModulePools;
        private InfiniteLevelGenerator generator;
        public static InfiniteModulePoolManager Instance;

        protected override void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            generator = InfiniteLevelGenerator.InfiniteInstance;
            List<InfiniteLevelModule> modules = new List<InfiniteLevelModule>();
            foreach (var part in generator.Parts)
            {
                foreach (var module in part.Modules())
                {
                    // The same module can appear in several parts, and Dictionary.Add below throws
                    // on a repeated key, so duplicates are dropped here.
                    if (!modules.Contains(module))
                    {
                        modules.Add(module);
                    }
                }
            }

            ModulePools = new Dictionary<GameObject, FastPool>();
            foreach (InfiniteLevelModule module in modules)
            {
                FastPool modulePool = new FastPool(
                    module.gameObject,
                    generator.ModuleParent,
                    false,
                    1,
                    2);
                modulePool.NotificationType = PoolItemNotificationType.Interface;
                modulePool.Init(generator.ModuleParent);
                ModulePools.Add(module.gameObject, modulePool);
            }
        }

        public GameObject Spawn(InfiniteLevelModule modulePrefab, Vector3 position, Quaternion rotation)
        {
            GameObject module = null;
            if (ModulePools.ContainsKey(modulePrefab.gameObject))
            {
                module = ModulePools[modulePrefab.gameObject].FastInstantiate(position, rotation, null).gameObject;
            }
            else
            {
                module = Instantiate(modulePrefab.gameObject, position, rotation);
            }
            InfiniteLevelModule mod = module.GetComponent<InfiniteLevelModule>();
            // OnSpawn waits for the end of the frame and is skipped if, by then, the module was
            // destroyed or has no InfiniteLevelModule component.
            StartCoroutine(DelayedOnSpawn(mod));
            return module;
        }

        private IEnumerator DelayedOnSpawn(InfiniteLevelModule module)
        {
            yield return new WaitForEndOfFrame();
            if (module)
            {
                module.OnSpawn.Invoke(module);
            }
        }

        public IEnumerator ChunkedDespawn(InfiniteLevelModule moduleInstance)
        {
            for (int i = 0; i < moduleInstance.Transforms.Count; ++i)
            {
                Transform t = moduleInstance.Transforms[i];
                if (t)
                {
                    t.gameObject.SetActive(false);
                }
                // Yields after the first transform and then after every fifth: 12 transforms are
                // switched off in frames of 1, 5, 5 and 1 before the pool takes the module.
                if ((i % 5) == 0)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            // Unlike Despawn, this raises no OnDespawn and indexes the pool directly, so it needs
            // a pool for the prefab and must run through StartCoroutine.
            ModulePools[moduleInstance.Prefab.gameObject].FastDestroy(moduleInstance);
        }

        public void Despawn(InfiniteLevelModule moduleInstance)
        {
            moduleInstance.OnDespawn.Invoke(moduleInstance);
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
