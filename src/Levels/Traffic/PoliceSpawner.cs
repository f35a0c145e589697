/*
 * Police car spawn point used by PoliceController. It adds itself to the controller's
 * PoliceSpawners list in Start and removes itself in OnDestroy. Update recomputes CanSpawn each
 * frame. Spawn, called from the controller's LateUpdate, checks CanSpawn again and tests for
 * nearby blockers. It then instantiates a random prefab at this transform with a random forward
 * speed.
 */
using System;
using System.Collections.Generic;
using Crossing.Levels.Generators;
using FullInspector;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class PoliceSpawner : MonoBehaviour
    {
        public enum PoliceSpawnerType
        {
            Front,
            Back
        }

        [InspectorCategory("Setup")]
        public GameObject[] Prefabs;
        [InspectorCategory("Setup")]
        public Transform Parent;
        [InspectorCategory("Setup")]
        public float MinStartingSpeed;
        [InspectorCategory("Setup")]
        public float MaxStartingSpeed;
        [InspectorCategory("Setup")]
        public float MinDelay;
        [InspectorCategory("Setup")]
        public PoliceSpawnerType Type;
        [InspectorCategory("Setup")]
        public LayerMask BlockLayers;
        [InspectorCategory("Debug")]
        public bool CanSpawn;
        /// <summary>
        /// Index of the enclosing InfiniteLevelModule, compared with the player's module to keep
        /// front spawners ahead of the player and back spawners behind.
        /// </summary>
        [InspectorCategory("Debug")]
        public int ModuleIndex;

        private LevelZoneRegisty Zones;
        private float lastSpawnTime;

        protected void Awake()
        {
            Zones = GetComponent<LevelZoneRegisty>();
        }

        private void Start()
        {
            if (PoliceController.Instance)
            {
                PoliceController.Instance.PoliceSpawners.Add(this);
            }

            InfiniteLevelModule module = GetComponentInParent<InfiniteLevelModule>();
            if (module)
            {
                ModuleIndex = module.Index;
            }
        }

        private void Update()
        {
            // CanSpawn starts true each frame, and any failing condition below turns it off.
            CanSpawn = true;
            if (Zones)
            {
                if (Zones.InZone(LevelZone.ZoneType.Near) || Zones.InZone(LevelZone.ZoneType.Front))
                {
                    CanSpawn = false;
                }
            }
            if (Time.time - lastSpawnTime < MinDelay)
            {
                CanSpawn = false;
            }
            // Example: with the player in module 5, a Front spawner in module 4 is disabled, a
            // Back spawner in module 6 is disabled, and both types are allowed in module 5.
            if (LevelGenerator.Instance)
            {
                if (Type == PoliceSpawnerType.Front)
                {
                    if (ModuleIndex < InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex)
                    {
                        CanSpawn = false;
                    }
                }
                else if (Type == PoliceSpawnerType.Back)
                {
                    if (ModuleIndex > InfiniteLevelGenerator.InfiniteInstance.PlayerModuleIndex)
                    {
                        CanSpawn = false;
                    }
                }
            }
        }

        public GameObject Spawn()
        {
            if (!CanSpawn)
            {
                return null;
            }

            // Any collider on BlockLayers within 5 units blocks the spawn without updating
            // lastSpawnTime, so the next frame can try again.
            if (Physics.CheckSphere(transform.position, 5f, BlockLayers))
            {
                return null;
            }

            lastSpawnTime = Time.time;
            // Random.Range with int bounds excludes the upper bound, so every prefab index can be
            // picked; Prefabs must not be empty.
            GameObject prefab = Prefabs[UnityEngine.Random.Range(0, Prefabs.Length)];
            GameObject go = Instantiate(prefab);
            go.name = prefab.name;
            // The car is parented without keeping world position, then its world position and
            // rotation are set so it lands exactly on the spawner.
            go.transform.SetParent(Parent, false);
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;
            // The prefab root must carry a Car, whose Rigidbody starts along the spawner's forward
            // at a speed between MinStartingSpeed and MaxStartingSpeed.
            Car car = go.GetComponent<Car>();
            car.Rigidbody.velocity = go.transform.forward*UnityEngine.Random.Range(MinStartingSpeed, MaxStartingSpeed);
            return go;
        }

        private void OnDestroy()
        {
            if (PoliceController.Instance)
            {
                PoliceController.Instance.PoliceSpawners.Remove(this);
            }
        }
    }
}
