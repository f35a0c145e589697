/*
 * Keeps the scene's zones and zone registries and, every frame, writes into each enabled registry
 * which zone types contain its position. Zones and registries add themselves in Start and remove
 * themselves in OnDestroy, through the static Instance set in Awake. A separate dictionary maps
 * collider instance ids to LevelZone components, so repeated lookups skip GetComponent.
 */
using System.Collections.Generic;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Levels
{
    public class LevelZoneCache : MonoBehaviour
    {
        public static LevelZoneCache Instance;
        /// <summary>
        /// These counts only mirror the list sizes and are refreshed at the start of each Update.
        /// </summary>
        public int ZoneCount;
        public int RegistryCount;
        
        private Dictionary<int, LevelZone> cache = new Dictionary<int, LevelZone>();
        private List<LevelZone> zoneCache = new List<LevelZone>();
        private List<LevelZoneRegisty> registryCache = new List<LevelZoneRegisty>();

        void Awake()
        {
            Instance = this;
            Clear();
        }

        void Update()
        {
            ZoneCount = zoneCache.Count;
            RegistryCount = registryCache.Count;

            for (int i = 0; i < registryCache.Count; i++)
            {
                var registry = registryCache[i];
                if (!registry.enabled)
                {
                    continue;
                }
                
                // Clearing first means a flag stays set only while some zone still contains the
                // registry this frame; ClearZones also forces the Camera flag on.
                registry.ClearZones();
                for (int j = 0; j < zoneCache.Count; j++)
                {
                    var zone = zoneCache[j];
                    if (!zone.enabled)
                    {
                        continue;
                    }
                    
                    if (zone.Check(registry.transform.position))
                    {
                        // The zone type's numeric value indexes the flag array, which relies on
                        // the registry sizing Zones to the number of ZoneType values. Several
                        // zones of the same type simply set the same flag.
                        registry.Zones[(int)zone.Type] = true;
                    }
                }
            }
        }

        void FixedUpdate()
        {
            
        }

        /// <summary>
        /// Returns the LevelZone on the collider and caches it by instance id; a collider without
        /// one is cached as null, so later calls return null without searching again.
        /// </summary>
        public LevelZone Get(Collider collider)
        {
            var identity = collider.GetInstanceID();
            if (cache.TryGetValue(identity, out var zone))
            {
                return zone;
            }

            zone = collider.GetComponent<LevelZone>();
            cache.Add(identity, zone);
            
            return zone;
        }

        public void Add(Collider collider, LevelZone zone)
        {
            // Dictionary.Add throws if this collider is already cached, including by an earlier
            // Get.
            cache.Add(collider.GetInstanceID(), zone);
        }

        public void AddZone(LevelZone zone)
        {
            if (zoneCache.Contains(zone))
            {
                return;
            }
            
            zoneCache.Add(zone);
        }
        
        public void RemoveZone(LevelZone zone)
        {
            zoneCache.Remove(zone);
        }

        public void AddRegistry(LevelZoneRegisty registry)
        {
            if (registryCache.Contains(registry))
            {
                return;
            }
            
            registryCache.Add(registry);
        }
        
        public void RemoveRegistry(LevelZoneRegisty registry)
        {
            if (!registry)
            {
                return;
            }
            
            registryCache.Remove(registry);
        }

        public void Clear()
        {
            cache.Clear();
            zoneCache.Clear();
            registryCache.Clear();
        }

        void OnDestroy()
        {
            Clear();
            
            Instance = null;
        }
    }
}
