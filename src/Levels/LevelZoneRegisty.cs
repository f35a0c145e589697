/*
 * Holds one flag per zone type for this object's position. LevelZoneCache rewrites the flags each
 * frame, and other components read them through InZone.
 */
using UnityEngine;

namespace Crossing.Levels
{
    public class LevelZoneRegisty : MonoBehaviour
    {
        public bool[] Zones;

        protected void Awake()
        {
            var list = System.Enum.GetValues(typeof(LevelZone.ZoneType));
            this.Zones = new bool[list.Length];
        }

        void Start()
        {
            if (LevelZoneCache.Instance)
            {
                LevelZoneCache.Instance.AddRegistry(this);
            }
        }

        public bool InZone(LevelZone.ZoneType zone)
        {
            return Zones[(int)zone];
        }

        public void ClearZones()
        {
            for (int i = 0; i < Zones.Length; i++)
            {
                Zones[i] = false;
            }

            // Camera reads as entered after every clear, whatever zones exist; before the cache's
            // first pass all flags are false.
            Zones[(int)LevelZone.ZoneType.Camera] = true;
        }

        void OnDestroy()
        {
            if (LevelZoneCache.Instance)
            {
                LevelZoneCache.Instance.RemoveRegistry(this);
            }
        }
    }
}
