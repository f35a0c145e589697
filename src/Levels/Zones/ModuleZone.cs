/*
 * Raises OnPlayerEnter once each time the player car moves into this object's box. Every
 * FixedUpdate it tests the player's position against the BoxCollider's center and size in local
 * space, and it keeps the previous result to detect the moment of entry.
 */
using Crossing.Levels.Traffic;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels.Zones
{
    public class ModuleZone : MonoBehaviour
    {
        private bool lastFramePlayerInZone;
        private BoxCollider boxCollider;
        private Vector3 center;
        private Vector3 size;
        public SafeEvent OnPlayerEnter = new SafeEvent();
        
        void Awake()
        {
            boxCollider = GetComponent<BoxCollider>();
            center = boxCollider.center;
            size = boxCollider.size;
        }

        public void FixedUpdate()
        {
            bool inZone = false;

            if (!PlayerCar.Instance)
            {
                // Returning here leaves the last-frame flag untouched, so a player that vanishes
                // while inside and reappears inside raises no new event.
                return;
            }
            
            var playerPosition = transform.InverseTransformPoint(PlayerCar.Instance.transform.position) - center;
            float halfX = size.x * 0.5f;
            float halfY = size.y * 0.5f;
            float halfZ = size.z * 0.5f;
            inZone = playerPosition.x < halfX && playerPosition.x > -halfX && playerPosition.y < halfY && playerPosition.y > -halfY && playerPosition.z < halfZ && playerPosition.z > -halfZ;
            if (inZone && !lastFramePlayerInZone)
            {
                OnPlayerEnter.Invoke();
            }

            lastFramePlayerInZone = inZone;
        }
    }
}
