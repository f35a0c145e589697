/*
 * Spawns traffic prefabs at random intervals near its own position and tracks the cars it spawned.
 * Each Update checks several gates: the timer, the distance to the last spawned car, its own car
 * count, the Front flag from a LevelZoneRegisty on the same object, the player's distance and the
 * TrafficController's global limit. Spawn then places the car, sets its desired speed and gives it
 * a starting velocity. Destroyed cars are purged from Spawns, so both the local count and the
 * controller's total stay current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Crossing.Levels.Traffic
{
    public class TrafficSpawner : MonoBehaviour
    {
        [Header("Setup")]
        public float MinPlayerDistance;
        public bool SpawnWhenInFront;
        public GameObject[] Prefabs;
        public Transform Parent;
        public float SpawnRange;
        public float SpawnBlockRange;
        public float SpawnBlockCount;
        public bool SpawnWhenNoPlayer = true;
        public bool Spawning = true;
        public bool Logging;

        [Header("Timing")]
        public float StartingSpawnDelay;
        public float MinSpawnTime;
        public float MaxSpawnTime;

        [Header("Speed")]
        public float MinStartingSpeed;
        public float MaxStartingSpeed;
        public float StartingSpeedMinRatio;
        public float StartingSpeedMaxRatio;
        public float DesiredSpeed;
        
        [Header("Debug")]
        public List<GameObject> Spawns = new List<GameObject>();

        private GameObject lastSpawnInstance;
        private float nextSpawnTime;
        private float lifeTime;
        private LevelZoneRegisty zones;

        private void Awake()
        {
            zones = GetComponent<LevelZoneRegisty>();
            // Time.time is measured from the start of play, not of the level, so the first spawn
            // waits the starting delay plus one random interval from now.
            nextSpawnTime = Time.time + StartingSpawnDelay + UnityEngine.Random.Range(MinSpawnTime, MaxSpawnTime);
        }

        protected virtual void Start()
        {
            if (TrafficController.Instance)
            {
                TrafficController.Instance.Spawners.Add(this);
            }
            
            if (!Parent)
            {
                Parent = transform.parent;
            }
        }

        private void Update()
        {
            lifeTime += Time.deltaTime;
            
            // Stays at float.MaxValue when nothing has been spawned yet or the last car was
            // destroyed, so the block range cannot stop the spawn.
            var lastCarDistance = float.MaxValue;
            if (lastSpawnInstance)
            {
                lastCarDistance = Vector3.Distance(transform.position, lastSpawnInstance.transform.position);
            }

            bool playerAllowsSpawn = true;
            // The distance test applies whenever a player exists or SpawnWhenNoPlayer is off; in
            // the second case a missing player blocks spawning, while with the flag on, no player
            // means no restriction.
            if (PlayerCar.Instance || !SpawnWhenNoPlayer)
            {
                playerAllowsSpawn = PlayerCar.Instance && (transform.position - PlayerCar.Instance.transform.position).sqrMagnitude > MinPlayerDistance * MinPlayerDistance;
            }
            
            // No controller, or a limit of zero or less, means no global cap.
            bool belowSpawnLimit = !TrafficController.Instance || TrafficController.Instance.SpawnLimit <= 0 || TrafficController.Instance.SpawnCount < TrafficController.Instance.SpawnLimit; 
            bool inFront = zones && zones.InZone(LevelZone.ZoneType.Front); 

            // The 0.5 second wait counts accumulated frame time since this component started
            // updating, separately from the spawn timer.
            if (Spawning && lifeTime > 0.5f && Time.time > nextSpawnTime && lastCarDistance > SpawnBlockRange && Spawns.Count < SpawnBlockCount)
            {
                if (!inFront || SpawnWhenInFront)
                {
                    if (playerAllowsSpawn)
                    {
                        if (belowSpawnLimit)
                        {
                            // The timer restarts as soon as every gate has passed, before the
                            // prefab and Parent checks, so a null prefab or a missing Parent still
                            // uses up the interval.
                            nextSpawnTime = Time.time + UnityEngine.Random.Range(MinSpawnTime, MaxSpawnTime);
                            var prefab = Prefabs[UnityEngine.Random.Range(0, Prefabs.Length)];
                            if (prefab && Parent != null)
                            {
                                if (Logging)
                                {
                                    Debug.Log(name + " - spawned.", gameObject);
                                }
                                Spawn(prefab);
                            }
                        }
                    }
                }
            }

            // Destroyed cars compare equal to null in Unity, so this drops them and frees slots
            // under SpawnBlockCount.
            Spawns.RemoveAll(s => !s);
        }

        private void Spawn(GameObject prefab)
        {
            lastSpawnInstance = Instantiate(prefab);
            lastSpawnInstance.name = prefab.name;
            lastSpawnInstance.transform.SetParent(Parent, false);
            Spawns.Add(lastSpawnInstance);
            // The offset is a random point in a horizontal disc of radius SpawnRange around the
            // spawner.
            var spawnOffset2D = UnityEngine.Random.insideUnitCircle * SpawnRange;
            var spawnOffset = new Vector3(spawnOffset2D.x, 0, spawnOffset2D.y);
            lastSpawnInstance.transform.position = transform.position + spawnOffset;
            lastSpawnInstance.transform.rotation = transform.rotation;
            lastSpawnInstance.transform.localScale = prefab.transform.localScale;

            var car = lastSpawnInstance.GetComponent<TrafficCar>();
            if (car)
            {
                car.DefaultDesiredSpeed = DesiredSpeed;
            }

            var spawnedCar = lastSpawnInstance.GetComponent<Car>();
            var rigidbody = spawnedCar.GetComponent<Rigidbody>();
            // Starting speed is the car's max speed times a random ratio, then raised to
            // MinStartingSpeed and lowered to MaxStartingSpeed where those are above zero. With
            // max speed 30 and ratio 0.5, the 15 becomes 20 under a minimum of 20, and a maximum
            // of 18 then gives 18 because it is applied last.
            var startingSpeed = spawnedCar.CarController.maxspeed * UnityEngine.Random.Range(StartingSpeedMinRatio, StartingSpeedMaxRatio);
            if (MinStartingSpeed > 0)
            {
                startingSpeed = Mathf.Max(startingSpeed, MinStartingSpeed);
            }

            if (MaxStartingSpeed > 0)
            {
                startingSpeed = Mathf.Min(startingSpeed, MaxStartingSpeed);
            }

            rigidbody.velocity = lastSpawnInstance.transform.forward * startingSpeed;
        }

        public virtual void OnDestroy()
        {
            if (TrafficController.Instance)
            {
                TrafficController.Instance.Spawners.Remove(this);
            }
        }
    }
}
