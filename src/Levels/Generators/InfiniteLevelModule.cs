/*
 * Holds one level module's placeholders and spawns or despawns them in groups. On Awake it merges
 * the four typed placeholder lists into Placeholders and hooks both events to that list. Invoking
 * OnSpawn queues Spawn on PoolManager's FrameQueue for each placeholder not yet spawned; OnDespawn
 * queues Despawn for each spawned one. The Spawned flag is shared between the two listeners, so
 * repeated invokes do not queue a placeholder twice. The typed lists must be filled before Awake
 * runs, because later additions are never merged.
 */
using System;
using System.Collections.Generic;
using Crossing.Levels.Generators.Placeholders;
using Crossing.Utility.Pools;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels.Generators
{
    public class InfiniteLevelModule : MonoBehaviour
    {
        [Header("Setup")]
        public GameObject Prefab;
        public Transform EndMarker;

        public SafeEvent<InfiniteLevelModule> OnDespawn = new SafeEvent<InfiniteLevelModule>();
        public SafeEvent<InfiniteLevelModule> OnSpawn = new SafeEvent<InfiniteLevelModule>();

        public List<Transform> Transforms = new List<Transform>();

        public List<InModulePlaceholder> Placeholders = new List<InModulePlaceholder>();

        public List<PowerupPlaceholder> PowerupPlaceholders = new List<PowerupPlaceholder>();
        public List<PedestrianPlaceholder> PedestrianPlaceholders = new List<PedestrianPlaceholder>();
        public List<PropPlaceholder> PropPlaceholders = new List<PropPlaceholder>();
        public List<Placeholders.CarPlaceholder> CarPlaceholders = new List<Placeholders.CarPlaceholder>();

        [Header("Build")]
        public Material[] StaticBatchingMaterials;
        public LayerMask ColliderBatchingLayers;

        [Header("Debug")]
        public int Index;

        public List<GoalPlaceholder> GoalPlaceholders = new List<GoalPlaceholder>();

        private void Awake()
        {
            // Placeholders is rebuilt here, so entries put directly into it in the inspector are
            // discarded; GoalPlaceholders are not merged in.
            Placeholders = new List<InModulePlaceholder>();
            Placeholders.AddRange(PowerupPlaceholders.ConvertAll(pp => (InModulePlaceholder) pp));
            Placeholders.AddRange(PedestrianPlaceholders.ConvertAll(pp => (InModulePlaceholder) pp));
            Placeholders.AddRange(PropPlaceholders.ConvertAll(pp => (InModulePlaceholder) pp));
            Placeholders.AddRange(CarPlaceholders.ConvertAll(cp => (InModulePlaceholder) cp));

            OnSpawn.AddListener(m =>
            {
                foreach (InModulePlaceholder p in Placeholders)
                {
                    if (!p.Spawned)
                    {
                        // Spawn is queued rather than called. Spawned is set at once, so a second
                        // OnSpawn before the queue runs adds nothing.
                        PoolManager.Instance.FrameQueue.Add(p.Spawn);
                        p.Spawned = true;
                    }
                }
            });
            
            OnDespawn.AddListener(m =>
            {
                foreach (InModulePlaceholder p in Placeholders)
                {
                    // If PoolManager.Instance is already destroyed, nothing is queued and the
                    // placeholder keeps Spawned true.
                    if (p.Spawned && PoolManager.Instance)
                    {
                        p.Spawned = false;
                        PoolManager.Instance.FrameQueue.Add(p.Despawn);
                    }
                }
            });
        }

        void Update()
        {
        }

        void OnDestroy()
        {
            // Destroying the module despawns its spawned placeholders through the same listener.
            OnDespawn.Invoke(this);
        }

        public FluffyUnderware.Curvy.CurvySpline ProgressSpline;
    }
}
