/*
 * Removes a wreck once it has spent Delay seconds outside the Front zone. Without a
 * LevelZoneRegisty, it is removed Delay seconds after Start.
 */
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class DestroyedCar : MonoBehaviour
    {
        /// <summary>
        /// Seconds out of the Front zone allowed before destruction.
        /// </summary>
        public float Delay = 10f;

        protected LevelZoneRegisty registry;
        protected float lastInBoundsTime;

        private void Start()
        {
            registry = GetComponent<LevelZoneRegisty>();
            lastInBoundsTime = Time.time;
        }

        private void Update()
        {
            if (registry && registry.InZone(LevelZone.ZoneType.Front))
            {
                lastInBoundsTime = Time.time;
            }

            float duration = Time.time - lastInBoundsTime;
            if (duration > Delay)
            {
                Destroy(gameObject);
            }
        }
    }
}
