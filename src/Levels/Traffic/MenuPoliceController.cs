/*
 * A singleton that, when asked by a damaged car, has every PoliceSpawner found at Start try to
 * spawn, tracking the results against Limit.
 */
using UnityEngine;
using FullInspector;
using System.Collections.Generic;

namespace Crossing.Levels.Traffic
{
    public class MenuPoliceController : BaseBehavior
    {
        public static MenuPoliceController Instance;

        /// <summary>
        /// The default of zero turns spawning off entirely.
        /// </summary>
        public int Limit = 0;

        private List<PoliceSpawner> policeSpawners = new List<PoliceSpawner>();

        private List<GameObject> spawns = new List<GameObject>();

        protected override void Awake()
        {
            base.Awake();

            Instance = this;
        }

        private void Start()
        {
            policeSpawners.AddRange(FindObjectsOfType<PoliceSpawner>());
        }

        public void Spawn()
        {
            // Checked only once before the loop, so one call can overshoot Limit by up to the
            // number of spawners. Entries are never removed here, so Limit caps the total over the
            // controller's lifetime.
            if (spawns.Count >= Limit)
            {
                return;
            }

            foreach (PoliceSpawner spawner in policeSpawners)
            {
                GameObject spawn = spawner.Spawn();
                if (spawn)
                {
                    spawns.Add(spawn);
                }
            }
        }

        private void OnDestroy()
        {
            // Clears the static only if it still points to this instance, so a newer controller is
            // not unset.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
