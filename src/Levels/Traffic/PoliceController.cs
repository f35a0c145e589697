/*
 * Keeps a global wanted level, turns it into wanted stars, decides when the player is busted and
 * spawns police cars up to each star's quotas. Callers raise the level with Add, and Update lets
 * it decay after a cooldown with no police near the player. LateUpdate prunes destroyed entries,
 * advances the Busted meter and refreshes star activation, firing OnStarActive for each newly
 * active star. It then asks the registered spawners, nearest to the player first, for front and
 * back cars.
 */
using System;
using System.Collections.Generic;
using Crossing.Interface;
using Crossing.Levels.Pedestrians;
using FullInspector;
using cydarel.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Crossing.Levels.Traffic
{
    public class PoliceController : BaseBehavior
    {
        /// <summary>
        /// One wanted tier. It is active while WantedLevel is at least Level; active tiers raise
        /// the front and back police quotas, and Score is awarded when the tier turns on.
        /// </summary>
        [Serializable]
        public class WantedStar
        {
            public bool Active;
            public float Level;
            public int MaxBackPolice;
            public int MaxFrontPolice;

            public int Score;
            public string ScoreText;
        }

        [InspectorCategory("Setup")]
        public float StartingWantedLevel;
        [InspectorCategory("Setup")]
        public float MaxBustedDistance;
        [InspectorCategory("Setup")]
        public float BustedSpeedPerCar;
        [InspectorCategory("Setup")]
        public float BustedReturnSpeed;
        [InspectorCategory("Setup")]
        public float BustedPlayerMaxSpeed;
        [InspectorCategory("Setup")]
        public List<WantedStar> WantedStars = new List<WantedStar>();
        [InspectorCategory("Setup")]
        public int BustedMinStars;
        [InspectorCategory("Setup")]
        public LayerMask PoliceLayers;
        [InspectorCategory("Debug")]
        public float WantedLevel;
        [InspectorCategory("Setup")]
        public float WantedLevelReductionCooldown;
        [InspectorCategory("Setup")]
        public float WantedLevelReductionSpeed;
        [InspectorCategory("Setup")]
        public float WantedLevelReductionRadius;
        [InspectorCategory("Debug")]
        public List<PoliceSpawner> PoliceSpawners = new List<PoliceSpawner>();
        [InspectorCategory("Debug")]
        public List<Car> PoliceCars = new List<Car>();
        [InspectorCategory("Debug")]
        public List<Police> Police = new List<Police>();
        [InspectorCategory("Debug")]
        public List<Car> FrontPoliceCars = new List<Car>();
        [InspectorCategory("Debug")]
        public List<Car> BackPoliceCars = new List<Car>();
        [InspectorCategory("Debug")]
        public float Busted;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only if it still points to this controller, so
        /// destroying an older controller does not unset a newer one.
        /// </summary>
        public static PoliceController Instance;

        public SafeEvent<int> OnStarActive = new SafeEvent<int>();

        /// <summary>
        /// Times of the last Add call and of the last frame with police inside
        /// WantedLevelReductionRadius; decay waits on the later of the two.
        /// </summary>
        private float lastWantedLevelTime;
        private float lastPolicePlayerSighting;

        /// <summary>
        /// Index of the highest-indexed active star, or -1 when none is active; GetCurrentStar
        /// returns the same value.
        /// </summary>
        public int CurrentWantedStar
        {
            get
            {
                return WantedStars.FindLastIndex(s => s.Active);
            }
        }

        private List<PoliceSpawner> activeSpawners = new List<PoliceSpawner>();

        protected override void Awake()
        {
            base.Awake();
            Instance = this;
        }

        private void Start()
        {
            WantedLevel = 0f;
            // Add also stamps lastWantedLevelTime, so the decay cooldown counts from here. Stars
            // are only evaluated in LateUpdate, so the listener registered below still receives
            // OnStarActive for stars that the starting level already reaches.
            Add(StartingWantedLevel);

            PoliceCars.Clear();
            FrontPoliceCars.Clear();
            BackPoliceCars.Clear();
            Police.Clear();

            OnStarActive.AddListener(i =>
            {
                WantedStar star = WantedStars[i];
                if (PlayerCar.Instance && !PlayerCar.Instance.Despawned)
                {
                    // The award is placed at the player's current position and is skipped when no
                    // player car exists or it has despawned.
                    ScoreEvent scoreEvent = new ScoreEvent(PlayerCar.Instance.transform.position, star.Score, star.ScoreText);
                    LevelScore.Instance.AddTemp(scoreEvent, false);
                }
            }, true);
        }

        private void Update()
        {
            if (PlayerCar.Instance && !PlayerCar.Instance.Exploded && !PlayerCar.Instance.Exploding)
            {
                float radiusSqr = WantedLevelReductionRadius*WantedLevelReductionRadius;
                bool nearPoliceCar = false;
                foreach (Car car in PoliceCars)
                {
                    if (!car)
                    {
                        continue;
                    }

                    float distSqr = (PlayerCar.Instance.transform.position - car.transform.position).sqrMagnitude;
                    if (distSqr < radiusSqr)
                    {
                        nearPoliceCar = true;
                        break;
                    }
                }
                bool near = false;
                foreach (Police police in Police)
                {
                    float distSqr = (PlayerCar.Instance.transform.position - police.transform.position).sqrMagnitude;
                    if (distSqr < radiusSqr)
                    {
                        near = true;
                        break;
                    }
                }
                if (near || nearPoliceCar)
                {
                    lastPolicePlayerSighting = Time.time;
                }
                // Example: with a cooldown of 5 and a speed of 0.2, once five seconds have passed
                // since both the last sighting and the last Add, the level falls by 0.2 per
                // second, floored at 0. While the player is exploding, neither the sighting time
                // nor the level changes.
                float lastTime = Mathf.Max(lastPolicePlayerSighting, lastWantedLevelTime);
                if (Time.time - lastTime > WantedLevelReductionCooldown)
                {
                    WantedLevel -= WantedLevelReductionSpeed*Time.deltaTime;
                    WantedLevel = Mathf.Max(WantedLevel, 0f);
                }
            }
        }

        private void LateUpdate()
        {
            // Destroyed objects are pruned first, so the quota counts below include only live
            // cars.
            PoliceSpawners.RemoveAll(s => !s);
            PoliceCars.RemoveAll(c => !c);
            BackPoliceCars.RemoveAll(c => !c);
            FrontPoliceCars.RemoveAll(c => !c);

            // Busted moves by BustedReturnSpeed per second unless three things hold: enough stars,
            // a player slower than BustedPlayerMaxSpeed, and intact police cars within
            // MaxBustedDistance. Then it moves by carCount times BustedSpeedPerCar; for example, 2
            // cars at 0.25 fill it from 0 to 1 in 2 seconds.
            float bustedChange = BustedReturnSpeed;
            if (CurrentWantedStar >= BustedMinStars && PlayerCar.Instance &&
                PlayerCar.Instance.CarController.speed < BustedPlayerMaxSpeed)
            {
                int carCount = 0;
                foreach (Car car in PoliceCars)
                {
                    bool nearPlayer =
                        (PlayerCar.Instance.transform.position - car.transform.position).sqrMagnitude <
                        MaxBustedDistance*MaxBustedDistance;
                    if (nearPlayer && !car.Exploding && !car.Exploded)
                    {
                        carCount++;
                    }
                }
                if (carCount > 0f)
                {
                    bustedChange = carCount*BustedSpeedPerCar;
                }
            }
            // Clamp01 keeps Busted within 0 to 1, and GameOver is only called while the menu shows
            // a GameScreen.
            Busted = Mathf.Clamp01(Busted + bustedChange*Time.deltaTime);
            if (Busted >= 1f && GameMenu.Instance.CurrentScreen is GameScreen)
            {
                GameMenu.Instance.GameOver("Busted");
            }

            // Quotas are the maximum over all active stars, so star order does not affect them.
            int maxBackPolice = 0;
            int maxFrontPolice = 0;
            for (int i = 0; i < WantedStars.Count; i++)
            {
                WantedStar star = WantedStars[i];

                bool wasActive = star.Active;
                star.Active = WantedLevel >= star.Level;
                // OnStarActive fires only on a change from inactive to active, so a star that
                // drops and is reached again fires again.
                if (!wasActive && star.Active)
                {
                    OnStarActive.Invoke(i);
                }

                if (star.Active)
                {
                    maxBackPolice = Mathf.Max(maxBackPolice, star.MaxBackPolice);
                    maxFrontPolice = Mathf.Max(maxFrontPolice, star.MaxFrontPolice);
                }
            }

            activeSpawners.Clear();
            activeSpawners.AddRange(PoliceSpawners.FindAll(p => p.CanSpawn));
            if (PlayerCar.Instance)
            {
                // Sorting by squared distance puts the spawners nearest the player first, so the
                // closest ones get the cars when the quota is small.
                activeSpawners.Sort((a, b) =>
                {
                    float adist = (a.transform.position - PlayerCar.Instance.transform.position).sqrMagnitude;
                    float bdist = (b.transform.position - PlayerCar.Instance.transform.position).sqrMagnitude;
                    return adist.CompareTo(bdist);
                });
            }
            foreach (PoliceSpawner spawner in activeSpawners)
            {
                // The counts are checked before each spawn and grow as cars are added, so the
                // tracked lists never pass the quota within one frame.
                if (spawner.Type == PoliceSpawner.PoliceSpawnerType.Front && maxFrontPolice <= FrontPoliceCars.Count)
                {
                    continue;
                }
                if (spawner.Type == PoliceSpawner.PoliceSpawnerType.Back && maxBackPolice <= BackPoliceCars.Count)
                {
                    continue;
                }
                GameObject carGo = spawner.Spawn();
                if (carGo)
                {
                    // Spawned objects without a PoliceCar in their hierarchy are not tracked and
                    // do not count toward the quotas.
                    PoliceCar policeCar = carGo.GetComponentInChildren<PoliceCar>();
                    if (policeCar)
                    {
                        if (spawner.Type == PoliceSpawner.PoliceSpawnerType.Front)
                        {
                            FrontPoliceCars.Add(policeCar);
                        }
                        else if (spawner.Type == PoliceSpawner.PoliceSpawnerType.Back)
                        {
                            BackPoliceCars.Add(policeCar);
                        }
                        PoliceCars.Add(policeCar);
                    }
                }
            }
        }

        public int GetCurrentStar()
        {
            return WantedStars.FindLastIndex(ws => ws.Active);
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        public void Add(float level)
        {
            WantedLevel += level;
            lastWantedLevelTime = Time.time;
            // Needs at least one star. The level is clamped between 0 and the last star's Level,
            // so with ascending levels the top star is reachable but never exceeded.
            float maxLevel = WantedStars[WantedStars.Count - 1].Level;
            WantedLevel = Mathf.Clamp(WantedLevel, 0f, maxLevel);
        }
    }
}
