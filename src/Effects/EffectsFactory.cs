/*
 * Central spawner for pooled world effects plus an area-damage explosion. Awake sets the
 * singleton, hooks Clear to level unload and initialises every pool under the FastPoolManager's
 * transform; Start then registers each pool with that manager by its ID. The static helpers go
 * through Instance, so they need Awake to have run. Most pooled effects are parented to the
 * manager's transform, while hits and the non-pooled Spawn overloads are parented under this
 * object, which is what Clear destroys on unload.
 */
using System;
using System.Collections.Generic;
using Crossing.Levels;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using UnityEngine;

namespace Crossing.Effects
{
    public class EffectsFactory : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; every static method dereferences it.
        /// </summary>
        public static EffectsFactory Instance;

        public FastPool SparksFastPool;
        public FastPool HitFastPool;
        public FastPool MuzzleFlashFastPool;
        public FastPool BulletFastPool;
        public FastPool LargeExplosionFastPool;
        public FastPool PickupFastPool;
        public FastPool PickupFoodFastPool;
        public FastPool PickupCoinFastPool;
        public FastPool BloodFastPool;

        /// <summary>
        /// Layers searched by the four-argument Explosion overload.
        /// </summary>
        public LayerMask ExplosionLayers;

        protected void Awake()
        {
            Instance = this;

            // Needs LevelParent.Instance and FastPoolManager.Instance to exist already when this
            // Awake runs.
            LevelParent.Instance.OnUnloadLevel.AddListener(() =>
            {
                Clear();
            });

            SparksFastPool.Init(FastPoolManager.Instance.transform);
            HitFastPool.Init(FastPoolManager.Instance.transform);
            MuzzleFlashFastPool.Init(FastPoolManager.Instance.transform);
            BulletFastPool.Init(FastPoolManager.Instance.transform);
            LargeExplosionFastPool.Init(FastPoolManager.Instance.transform);
            PickupFastPool.Init(FastPoolManager.Instance.transform);
            PickupFoodFastPool.Init(FastPoolManager.Instance.transform);
            PickupCoinFastPool.Init(FastPoolManager.Instance.transform);
            BloodFastPool.Init(FastPoolManager.Instance.transform);
        }

        // Use this for initialization
        void Start()
        {
            // Registration is by each pool's ID, after every pool has been initialised in Awake.
            FastPoolManager.Instance.Pools.Add(SparksFastPool.ID, SparksFastPool);
            FastPoolManager.Instance.Pools.Add(HitFastPool.ID, HitFastPool);
            FastPoolManager.Instance.Pools.Add(MuzzleFlashFastPool.ID, MuzzleFlashFastPool);
            FastPoolManager.Instance.Pools.Add(BulletFastPool.ID, BulletFastPool);
            FastPoolManager.Instance.Pools.Add(LargeExplosionFastPool.ID, LargeExplosionFastPool);
            FastPoolManager.Instance.Pools.Add(PickupFastPool.ID, PickupFastPool);
            FastPoolManager.Instance.Pools.Add(PickupFoodFastPool.ID, PickupFoodFastPool);
            FastPoolManager.Instance.Pools.Add(PickupCoinFastPool.ID, PickupCoinFastPool);
            FastPoolManager.Instance.Pools.Add(BloodFastPool.ID, BloodFastPool);
        }

        public static GameObject SpawnSparks(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.SparksFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        public static GameObject SpawnHit(Vector3 position, Quaternion rotation = new Quaternion())
        {
            // Unlike the other pooled effects, hits are parented under this object, so Clear also
            // destroys any still in the hierarchy on level unload.
            return Instance.HitFastPool.FastInstantiate(position, rotation, Instance.transform);
        }

        public static GameObject SpawnLargeExplosion(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.LargeExplosionFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        public static GameObject SpawnMuzzleFlash(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.MuzzleFlashFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        /// <summary>
        /// Returns the BulletEffect component rather than the GameObject, with Distance set to 20
        /// unless given.
        /// </summary>
        public static BulletEffect SpawnBullet(Vector3 position, Quaternion rotation = new Quaternion(), float distance = 20)
        {
            var bulletObject = Instance.BulletFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
            var bullet = bulletObject.GetComponent<BulletEffect>();
            bullet.Distance = distance;
            return bullet;
        }

        public static GameObject SpawnPickup(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.PickupFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        public static GameObject SpawnPickupFood(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.PickupFoodFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        public static GameObject SpawnPickupCoin(Vector3 position, Quaternion rotation = new Quaternion())
        {
            return Instance.PickupCoinFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        /// <summary>
        /// Uses the layer mask set in the inspector.
        /// </summary>
        public static GameObject Explosion(Vector3 position, float radius, float force, float damage)
        {
            return Explosion(position, radius, force, damage, Instance.ExplosionLayers);
        }

        public static GameObject Blood(Vector3 position, Quaternion rotation)
        {
            return Instance.BloodFastPool.FastInstantiate(position, rotation, FastPoolManager.Instance.transform);
        }

        /// <summary>
        /// Damages cars, pushes rigidbodies and kills pedestrians inside the sphere, then shows a
        /// large explosion effect facing up.
        /// </summary>
        public static GameObject Explosion(Vector3 position, float radius, float force, float damage, LayerMask layers)
        {
            // Each car and body is damaged and pushed once, however many of its colliders are in
            // range.
            var colliders = Physics.OverlapSphere(position, radius, layers);
            var hit = new HashSet<Component>();
            foreach (var collider in colliders)
            {
                // Reset per collider, so the pedestrian reduction below only changes the force
                // from that collider's body.
                var effectForce = force;

                var pedestrian = collider.GetComponentInParent<Pedestrian>();
                if (pedestrian)
                {
                    pedestrian.Die();
                    // A pedestrian's body gets a tenth of the force, e.g. 1000 becomes 100.
                    effectForce *= .1f;
                }

                var car = collider.GetComponentInParent<Car>();
                if (car && hit.Add(car))
                {
                    // Distance is measured to the car's origin, not the collider, so a car whose
                    // collider reaches into the sphere can still get zero damage.
                    var distance = Vector3.Distance(car.transform.position, position);

                    // Linear falloff: radius 10 and distance 4 give (10-4)/10 = 0.6, so 60% of
                    // damage; at or beyond the radius it clamps to 0, at the centre it is 1.
                    var falloff = Mathf.Clamp01((radius - distance) / radius);
                    car.AddDamage(falloff * damage);
                }

                var body = collider.GetComponentInParent<Rigidbody>();
                if (body && hit.Add(body))
                {
                    // The upwards modifier of 2 applies the force as if from below the centre,
                    // lifting bodies as it pushes them away.
                    body.AddExplosionForce(effectForce, position, radius, 2);
                }
            }

            // The returned object is the visual effect, not anything that was hit.
            return SpawnLargeExplosion(position, Quaternion.LookRotation(Vector3.up));
        }

        public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation = new Quaternion(), float time = 5)
        {
            // Instantiated at the origin and reparented without keeping world values, then
            // rotation and position are set in world space so the parent's transform does not
            // offset them.
            var instance = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            instance.name = prefab.name;
            instance.transform.SetParent(Instance.transform, false);
            instance.transform.rotation = rotation;
            instance.transform.position = position;

            // A time of zero or less keeps the instance until Clear or something else removes it.
            if (time > 0)
            {
                Destroy(instance, time);
            }
            return instance;
        }

        /// <summary>
        /// Picks one prefab uniformly; the integer Range excludes the upper bound, so
        /// prefabs.Length is never used as an index. Null or empty arrays return null.
        /// </summary>
        public static GameObject SpawnRandom(GameObject[] prefabs, Vector3 position, Quaternion rotation = new Quaternion(), float time = 5)
        {
            if (prefabs == null || prefabs.Length <= 0)
            {
                return null;
            }
            return Spawn(prefabs[UnityEngine.Random.Range(0, prefabs.Length)], position, rotation, time);
        }

        /// <summary>
        /// Spawns every prefab at the same pose and returns them in array order.
        /// </summary>
        public static GameObject[] Spawn(GameObject[] prefabs, Vector3 position, Quaternion rotation = new Quaternion(), float time = 5)
        {
            var res = new GameObject[prefabs.Length];
            for (var i = 0; i < prefabs.Length; i++)
            {
                var prefab = prefabs[i];
                var instance = Instantiate(prefab, Vector3.zero, Quaternion.identity);
                instance.name = prefab.name;
                instance.transform.SetParent(Instance.transform, false);
                instance.transform.rotation = rotation;
                instance.transform.position = position;

                if (time > 0)
                {
                    Destroy(instance, time);
                }
                res[i] = instance;
            }
            return res;
        }

        /// <summary>
        /// Destroys every child of this object; Destroy is deferred to the end of the frame, so
        /// childCount stays stable while the loop indexes through it.
        /// </summary>
        public static void Clear()
        {
            for (var i = 0; i < Instance.transform.childCount; i++)
            {
                Destroy(Instance.transform.GetChild(i).gameObject);
            }
        }
    }
}
