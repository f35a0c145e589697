/*
 * Tests whether a world point lies inside a trigger zone whose shape is read from a child sphere
 * or box collider at startup. Awake copies the collider's center and its size or radius. Start
 * hands the zone to the shared LevelZoneCache and then destroys the collider, so from then on
 * containment is computed only by Check from the cached shape. LevelZoneCache calls Check each
 * frame with registry positions, and OnDestroy unregisters the zone.
 */
using System;
using Crossing.Levels.Traffic;
using cydarel.Utilities;
using UnityEngine;

namespace Crossing.Levels
{
    public class LevelZone : MonoBehaviour
    {
        public enum ZoneType
        {
            Bounds,
            Camera,
            Near,
            Far,
            Front,
        }
        
        /// <summary>
        /// Box is the default value, so a zone whose child collider is neither shape keeps Box with
        /// a zero size, and Check then returns false for every point.
        /// </summary>
        enum ColliderType
        {
            Box,
            Sphere,
        }
        
        [FullInspector.InspectorCategory("Setup")]
        public ZoneType Type;

        private Collider collider;
        private ColliderType type;
        private Vector3 center;
        private Vector3 boxSize;
        private float radius;
        public SafeEvent OnPlayerEnter = new SafeEvent();

        private void Awake()
        {
            collider = GetComponentInChildren<Collider>();

            var col = collider as SphereCollider;
            if (col)
            {
                type = ColliderType.Sphere;
                center = col.center;
                radius = col.radius;
            }

            var boxCol = collider as BoxCollider;
            if (boxCol)
            {
                type = ColliderType.Box;
                center = boxCol.center;
                boxSize = boxCol.size;
            }
        }

        private void Start()
        {
            if (LevelZoneCache.Instance)
            {
                LevelZoneCache.Instance.AddZone(this);
            }
            
            // The collider is removed once Awake has cached its shape, so physics no longer
            // reports this zone and Check is the only test left.
            Destroy(collider);
        }

        public bool Check(Vector3 point)
        {
            if (!enabled)
            {
                return false;
            }

            if (type == ColliderType.Sphere)
            {
                return (transform.TransformPoint(center) - point).sqrMagnitude < radius * radius;
            }

            if (type == ColliderType.Box)
            {
                // The point is moved into the zone's local space, so the box follows the
                // transform's rotation and scale; the strict comparisons treat a point exactly on
                // a face as outside.
                point = transform.InverseTransformPoint(point) - center;
                float halfX = boxSize.x * 0.5f;
                float halfY = boxSize.y * 0.5f;
                float halfZ = boxSize.z * 0.5f;
                return point.x < halfX && point.x > -halfX && point.y < halfY && point.y > -halfY && point.z < halfZ && point.z > -halfZ;
            }

            return false;
        }

        void OnDestroy()
        {
            if (LevelZoneCache.Instance)
            {
                LevelZoneCache.Instance.RemoveZone(this);
            }
        }
    }
}
