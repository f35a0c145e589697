// The world of a level: traffic, police, pedestrians, and what damage leaves behind (fire, smoke,
// explosions, wrecks). The game's spawners clone the prefabs built here. Every level gets the traffic
// controller; City gets traffic spawners, a spline avenue with a speed zone, waypoints, parked and
// armored cars, the police with two stars, spawn points (one blocked) and roadblocks in the road's
// modules, and pedestrians; the menu level gets a crash in the street and the police it calls.
using System;
using System.Globalization;
using System.Linq;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Generators.Placeholders;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Props;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Splines;
using FluffyUnderware.Curvy;
using RootMotion.FinalIK;
using UnityEngine;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Built in AddPrefabsWorld before any TrafficCar call, because Wreckable gives it to every
        /// traffic car as DestroyedPrefab.
        /// </summary>
        public static GameObject WreckPrefab;
        public static GameObject BalloonPrefab;
        /// <summary>
        /// Holds the Projectile component on the Shell object, not the object itself.
        /// </summary>
        public static Projectile ProjectilePrefab;
        public static NormalCar SedanPrefab;
        public static RushCar RushPrefab;
        public static WaypointCar VanPrefab;
        public static SplineCar BusPrefab;
        public static ParkedCar ParkedPrefab;
        /// <summary>
        /// The template the police spawners clone. PatrolPrefab is a copy of it with a desired
        /// speed of 0.
        /// </summary>
        public static PoliceCar PolicePrefab;
        public static Police OfficerPrefab;
        public static PoliceCar PatrolPrefab;
        /// <summary>
        /// Template for the cars placed in road modules as roadblocks. AddToMainWorld also adds it
        /// to the PoolManager's CarPrefabs.
        /// </summary>
        public static ParkedCar RoadblockPrefab;
        /// <summary>
        /// The one animator controller every Person gets. It is created in AddPrefabsWorld before
        /// the Officer, the first Person built.
        /// </summary>
        private static RuntimeAnimatorController walk;

        /// <summary>
        /// Single-prefab arrays made at the start of AddPrefabsWorld, before the first Wreckable
        /// call reads them for each wreckable car.
        /// </summary>
        private static GameObject[] fire;
        private static GameObject[] smoke;
        private static GameObject[] damageSmoke;

        /// <summary>
        /// NameToLayer returns -1 for a layer name that is not defined in the project.
        /// </summary>
        private static int Layer(string name)
        {
            return LayerMask.NameToLayer(name);
        }

        /// <summary>Cars, police and pedestrians: what traffic sees and what hurts pedestrians.</summary>
        public static int Bodies
        {
            // GetMask sets one bit per named layer and builds a new mask on every read. Callers
            // combine it with other masks using |, as the pistol's BlockLayers does with Ground.
            get { return LayerMask.GetMask("Car", "Traffic", "Police", "Pedestrian"); }
        }

        /// <summary>
        /// The order here carries dependencies. Fire, smoke, damage smoke and the wreck come first
        /// because Wreckable reads them. Walk, the balloon and the pistol come before the Officer
        /// because Person uses walk and BalloonPrefab. The Officer comes before the police car,
        /// which carries two of it, and the police car comes before the patrol clone made from it.
        /// </summary>
        static partial void AddPrefabsWorld()
        {
            fire = new[] { Make.Prefab("Fire") };
            smoke = new[] { Make.Prefab("Smoke") };
            damageSmoke = new[] { Make.Prefab("Damage Smoke") };
            GameObject wreck = Make.Prefab("Wreck", typeof(Rigidbody), typeof(BoxCollider), typeof(LevelZoneRegisty));
            // The Traffic layer puts the wreck among Bodies, so the sedan's vision and the
            // pistol's BlockLayers include it. Its box is 2 by 1.2 by 4 with its center 0.6 up, so
            // the bottom rests at the object's origin: 0.6 - 1.2 / 2 = 0.
            wreck.layer = Layer("Traffic");
            wreck.GetComponent<Rigidbody>().mass = 1200f;
            wreck.GetComponent<BoxCollider>().center = new Vector3(0f, 0.6f, 0f);
            wreck.GetComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 4f);
            Make.Add<DestroyedCar>(wreck, d => d.Delay = 10f);
            WreckPrefab = wreck;

            BalloonPrefab = Make.Prefab("Balloon", typeof(Rigidbody), typeof(SphereCollider), typeof(SpringJoint));
            // The balloon lives on the Ghosts layer with gravity off and a SpringJoint. Person
            // gives it to every pedestrian as BallonPrefab.
            BalloonPrefab.layer = Layer("Ghosts");
            BalloonPrefab.GetComponent<Rigidbody>().mass = 1f;
            BalloonPrefab.GetComponent<Rigidbody>().useGravity = false;
            BalloonPrefab.GetComponent<SphereCollider>().radius = 0.3f;

            GameObject shell = Make.Prefab("Shell", typeof(Rigidbody), typeof(SphereCollider));
            shell.GetComponent<Rigidbody>().mass = 5f;
            shell.GetComponent<SphereCollider>().radius = 0.2f;
            ProjectilePrefab = Make.Add<Projectile>(shell, p =>
            {
                p.StartingVelocity = 40f;
                p.ExplosionRadius = 8f;
                p.ExplosionForce = 400000f;
                p.ExplosionDamage = 100f;
            });

            walk = new RuntimeAnimatorController("Pedestrian", new AnimationClip { name = "Idle", length = 2f, isLooping = true });
            GameObject pistol = Make.Prefab("Pistol");
            // BlockLayers is Bodies with the Ground bit added, so shots stop at cars, police,
            // pedestrians and the ground. The barrel tip is 0.3 forward of the pistol.
            Weapon weapon = Make.Add<Weapon>(pistol, w =>
            {
                w.Damage = 4f;
                w.RateOfFire = 2f;
                w.MaxDistance = 60f;
                w.PenetrateCount = 1;
                w.BlockLayers = Bodies | LayerMask.GetMask("Ground");
                w.BarrelTipOffset = new Vector3(0f, 0f, 0.3f);
            });
            // The officer template is built under the prefab root at the origin. The Weapon
            // component from the Pistol object becomes its WeaponPrefab.
            OfficerPrefab = Person<Police>("Officer", Make.PrefabRoot, Vector3.zero, p =>
            {
                p.WeaponPrefab = weapon;
                p.MinWantedStarsToShoot = 1;
                p.LookAtPlayerCar = true;
                p.MaxLookAtAngle = 5f;
                p.VisionDistance = 60f;
                p.PlayerEnterVisionLines = new[] { "There he is!" };
                p.DieLines = new[] { "Officer down!" };
            });

            // The sedan sees with a box rather than Eyes. A center 2.6 ahead with a depth of 1
            // spans 2.1 to 3.1, just past the front of the 4-long body, which ends at 2.
            SedanPrefab = TrafficCar<NormalCar>("Sedan", 40f, c =>
            {
                c.VisionLayers = Bodies;
                c.VisionDistance = 25f;
                c.VisionBoxSize = new Vector3(1.8f, 1f, 1f);
                c.VisionBoxCenter = new Vector3(0f, 0.7f, 2.6f);
                c.MaxBrakeTime = 3f;
                c.MinSafeDistance = 4f;
                c.MaxSafeDistance = 6f;
            });
            // The rush car passes no set, so it keeps only the TrafficCar defaults with a desired
            // speed of 60.
            RushPrefab = TrafficCar<RushCar>("Rush Car", 60f, null);
            // The van's eyes leave out the Pedestrian layer, unlike the bus, whose eyes use all of
            // Bodies.
            VanPrefab = TrafficCar<WaypointCar>("Van", 30f, c => Eyes(c, LayerMask.GetMask("Car", "Traffic", "Police")));
            BusPrefab = TrafficCar<SplineCar>("Bus", 36f, c =>
            {
                Eyes(c, Bodies);
                c.MaxDistanceFromSpline = 12f;
                c.SplineLookAheadDistance = 4f;
            });
            // Because TrafficCar invokes set last, this limit of 6 replaces the 10 that Wreckable
            // gave every traffic car.
            ParkedPrefab = TrafficCar<ParkedCar>("Parked Car", 0f, c =>
            {
                c.Parked = true;
                c.ExplodeDamageLimit = 6f;
                c.ExplodeDamage = 30f;
            });
            // Each value here overrides a TrafficCar default, since set runs last: damage limit 30
            // over 10, despawn 10 over 3, the Police layer over Traffic, and maxspeed 90 over 70.
            // Its Eyes look only at the Traffic layer. The player is sought on the Car layer, and
            // its sight is blocked by Ground.
            PolicePrefab = TrafficCar<PoliceCar>("Police Car", 50f, c =>
            {
                c.ExplodeDamageLimit = 30f;
                c.DespawnDuration = 10f;
                c.gameObject.layer = Layer("Police");
                Eyes(c, LayerMask.GetMask("Traffic"));
                c.PassangerPrefabs = new Pedestrian[] { OfficerPrefab, OfficerPrefab };
                c.PlayerLayers = LayerMask.GetMask("Car");
                c.PlayerVisionBlockLayers = LayerMask.GetMask("Ground");
                c.MaxPlayerVisionDistance = 80f;
                c.MinStarsForPursuit = 0;
                c.CarController.maxspeed = 90f;
            });

            // A parked car on the Police layer, whose damage limit of 30 overrides the 10 that
            // Wreckable gives traffic cars.
            RoadblockPrefab = TrafficCar<ParkedCar>("Roadblock Car", 0f, c =>
            {
                c.Parked = true;
                c.gameObject.layer = Layer("Police");
                c.ExplodeDamageLimit = 30f;
            });
            // The menu's police: the same car, which stops where it is set down.
            PatrolPrefab = UnityEngine.Object.Instantiate(PolicePrefab.gameObject, Make.PrefabRoot).GetComponent<PoliceCar>();
            // Instantiate gives the clone a "(Clone)" suffix, so the name is set back to match the
            // police car's. The clone stays under the inactive prefab root like the other
            // templates.
            PatrolPrefab.name = PolicePrefab.name;
            PatrolPrefab.DefaultDesiredSpeed = 0f;

            // Player cars get a damage limit of 50, five times the traffic default of 10, and no
            // wreck, since passing false leaves DestroyedPrefab null.
            foreach (PlayerCar car in PlayerCars)
            {
                Wreckable(car, 50f, false);
                car.ExplodeLines = new[] { "Noooo!" };
                // Marked Important under the name "Player"; traffic actors get their car name
                // instead.
                Make.Add<ScoreEventActor>(car.gameObject, a =>
                {
                    a.Name = "Player";
                    a.Important = true;
                });
            }
        }

        /// <summary>Fire, smoke, wreck and blast of a car that burns past its damage limit.</summary>
        private static void Wreckable(Car car, float limit, bool wreck)
        {
            // Traffic cars pass 10 and true, player cars 50 and false. The radius, force, damage,
            // smoke times and effect prefabs are the same for both.
            car.ExplodeDamageLimit = limit;
            car.ExplodeRadius = 10f;
            car.ExplodeForce = 300000f;
            car.ExplodeDamage = 150f;
            car.MinSmokeDuration = 1f;
            car.MaxSmokeDuration = 1.5f;
            car.FirePrefabs = fire;
            car.SmokePrefabs = smoke;
            car.DamagePrefabs = damageSmoke;
            car.DestroyedPrefab = wreck ? WreckPrefab : null;
            // ~ inverts the mask, so damage counts every layer except Ground, and hit effects use
            // that same mask.
            car.DamageLayers = ~LayerMask.GetMask("Ground");
            car.HitEffectLayers = car.DamageLayers;
        }

        /// <summary>An AI car: a traffic body with its desired speed, crash rule, damage and score.</summary>
        private static T TrafficCar<T>(string name, float desiredSpeed, Action<T> set) where T : TrafficCar
        {
            // Sets the shared defaults and invokes the caller's set last, so each lambda in
            // AddPrefabsWorld overrides them. A null set, as for the rush car, leaves them as they
            // are.
            return Car<T>(name, Make.PrefabRoot, Vector3.zero, c =>
            {
                c.gameObject.layer = Layer("Traffic");
                // The car's controller is the RCCCarControllerV2 on its own object, with the
                // chassis pointed back at that object. Maxspeed 70 is the default that only the
                // police car raises.
                c.CarController = c.GetComponent<RCCCarControllerV2>();
                c.CarController.chassis = c.gameObject;
                c.CarController.maxspeed = 70f;
                // The bounds are 2 wide, 1.4 high and 4 long with the center 0.7 up, so the body
                // spans y 0 to 1.4 and z -2 to 2.
                c.GetComponent<MeshRenderer>().localBounds = new Bounds(new Vector3(0f, 0.7f, 0f), new Vector3(2f, 1.4f, 4f));
                c.gameObject.AddComponent<LevelZoneRegisty>();
                // Limit 10 with a wreck left behind, unless the caller's set changes the limit.
                Wreckable(c, 10f, true);
                c.DoorOffset = new Vector3(-1.4f, 0f, 0f);
                c.DoorLayers = Bodies;
                c.DefaultDesiredSpeed = desiredSpeed;
                c.CrashDamage = 8f;
                c.StopOnCrash = true;
                c.DespawnDuration = 3f;
                c.HitLines = new[] { "Hey!", "Watch it!" };
                c.ExplodeLines = new[] { "My car!" };
                // Scores only hits from the Car layer, the layer PoliceCar.PlayerLayers treats as
                // the player's, at a speed of at least 2. The break text uses the name, so the
                // sedan shows "Wrecked Sedan".
                Make.Add<ScoreEventActor>(c.gameObject, a =>
                {
                    a.Name = name;
                    a.HitScore = 10;
                    a.HitScoreText = "Hit";
                    a.BreakScore = 100;
                    a.BreakScoreText = "Wrecked " + name;
                    a.WantedBreakScore = 1.5f;
                    a.ScoreLayers = LayerMask.GetMask("Car");
                    a.MinHitScoreVelocity = 2f;
                });
                set?.Invoke(c);
            });
        }

        /// <summary>The ray vision of waypoint and spline cars.</summary>
        private static void Eyes(TrafficCar car, int layers)
        {
            // Members are set by name through Make.Set, with the int mask cast to LayerMask. The
            // van, bus and police car use this, while the sedan sets its vision box directly.
            Make.Set(car, "VisionLayers", (LayerMask)layers);
            Make.Set(car, "VisionRayOffset", 0.8f);
            Make.Set(car, "ExtraVisionRays", 1);
            Make.Set(car, "ExtraVisionDistance", 6f);
            Make.Set(car, "MaxBrakeTime", 3f);
            Make.Set(car, "VisionRayHeightOffset", 0.2f);
        }

        /// <summary>
        /// A pedestrian: animator, ragdoll, a zone registry and bones (hips, head, right forearm and
        /// hand) whose bodies hand their hits to it; a weapon goes in the hand.
        /// </summary>
        public static T Person<T>(string name, Transform parent, Vector3 position, Action<T> set) where T : Pedestrian
        {
            // Created with its animator, ragdoll, zone registry and both IK components at once.
            // The bones are direct children of the root, not nested in one another.
            GameObject go = Make.Object(name, parent, position, typeof(Animator), typeof(RagdollUtility), typeof(LevelZoneRegisty), typeof(LookAtIK), typeof(AimIK));
            Bone(go.transform, "Hips", new Vector3(0f, 1f, 0f), new Vector3(0.4f, 0.7f, 0.3f));
            Bone(go.transform, "Head", new Vector3(0f, 1.65f, 0f), new Vector3(0.25f, 0.25f, 0.25f));
            Bone(go.transform, "LowerArm_Right", new Vector3(0.3f, 1.15f, 0f), new Vector3(0.1f, 0.3f, 0.1f));
            // The hand holds a WeaponPlaceholder and has no Rigidbody or collider, unlike the
            // bones.
            Make.Object("Hand_Right", go.transform, new Vector3(0.32f, 0.95f, 0.1f), typeof(WeaponPlaceholder));
            Make.Add<SkinnedMeshRenderer>(Make.Object("Body", go.transform), r => r.localBounds = new Bounds(new Vector3(0f, 0.9f, 0f), new Vector3(0.5f, 1.8f, 0.3f)));
            // Runs after every part exists and includes the root and inactive children, so all of
            // them end up on the Pedestrian layer. A part added after this loop keeps its own
            // layer.
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.layer = Layer("Pedestrian");
            }
            go.GetComponent<Animator>().runtimeAnimatorController = walk;
            // The T component is added after the bones and hand exist.
            T person = go.AddComponent<T>();
            person.Name = name;
            person.InScriptedDialog = false;
            person.DieDelay = 1f;
            person.DissapearDelay = 6f;
            // Cars of the player, traffic and police kill a pedestrian, and effects use the same
            // mask.
            person.KillLayers = LayerMask.GetMask("Car", "Traffic", "Police");
            person.EffectLayers = person.KillLayers;
            person.BallonPrefab = BalloonPrefab;
            person.DialogColor = Color.white;
            person.IdleSpeakMinTime = 2f;
            person.IdleSpeakMaxTime = 4f;
            person.VisionBlockLayers = LayerMask.GetMask("Ground");
            // Runs after the defaults, so its values win, as with the Driver's idle speech fixed
            // at 6 seconds.
            set?.Invoke(person);
            return person;
        }

        private static void Bone(Transform parent, string name, Vector3 position, Vector3 size)
        {
            // Each bone is its own Rigidbody with mass 10 and a box of the given size, plus a
            // PedestrianRigidbody.
            GameObject bone = Make.Object(name, parent, position, typeof(Rigidbody), typeof(BoxCollider), typeof(PedestrianRigidbody));
            bone.GetComponent<Rigidbody>().mass = 10f;
            bone.GetComponent<BoxCollider>().size = size;
        }

        static partial void AddToMainWorld(GameMenu menu)
        {
            // Runs from BuildMenus, after BuildMain made the EffectsFactory and PoolManager that
            // FindObjectOfType looks up here. FindObjectOfType returns null when no active object
            // has the type.
            EffectsFactory effects = UnityEngine.Object.FindObjectOfType<EffectsFactory>();
            GameObject bullet = effects.BulletFastPool.SourcePrefab;
            // Both components go on the prefab the bullet pool was created from, with a
            // BulletEffect lifetime of 0.3.
            Make.Add<LineRenderer>(bullet);
            Make.Add<BulletEffect>(bullet, b => b.LifeTime = 0.3f);
            // RoadblockPrefab must already have been built by AddPrefabsWorld when this runs.
            UnityEngine.Object.FindObjectOfType<Utility.Pools.PoolManager>().CarPrefabs.Add(RoadblockPrefab);
        }

        static partial void AddToLevelWorld(Transform level, LevelInfo info)
        {
            // Reuses a TrafficController already in the level and makes one only when the lookup
            // finds none. Either way it gets a spawn limit of 6 and a WorldLog. Levels other than
            // City stop here.
            TrafficController traffic = level.GetComponentInChildren<TrafficController>(true) ?? Make.Object("TrafficController", level, typeof(TrafficController)).GetComponent<TrafficController>();
            traffic.SpawnLimit = 6;
            traffic.gameObject.AddComponent<WorldLog>();
            if (info.SceneName != "City")
            {
                return;
            }
            // The rush cars enter 160 ahead at x 6, turned 180° to face back along the road. The
            // sedans enter 70 behind at x -6, facing forward.
            Spawner(level, "Oncoming Spawner", new Vector3(6f, 0.05f, 160f), 180f, RushPrefab.gameObject);
            Spawner(level, "Lane Spawner", new Vector3(-6f, 0.05f, -70f), 0f, SedanPrefab.gameObject);

            // Linear interpolation joins the points with straight segments. The loop puts six
            // points on x 14 at z -40 + 40i, from -40 at i 0 to 160 at i 5. The second point, at z
            // 0, carries a SetDesiredSpeed of 18.
            CurvySpline avenue = Make.Add<CurvySpline>(Make.Object("Avenue", level, typeof(TrafficSpline)), s => s.Interpolation = CurvyInterpolation.Linear);
            for (int i = 0; i < 6; i++)
            {
                GameObject point = Make.Object("CP" + i, avenue.transform, new Vector3(14f, 0f, -40f + 40f * i), typeof(CurvySplineSegment));
                if (i == 1)
                {
                    Make.Add<SetDesiredSpeed>(Make.Object("Slow Down", point.transform), e => e.DesiredSpeed = 18f);
                }
            }
            // The bus starts on the first point at (14, -40), facing +z along the avenue, and is
            // given this spline.
            Place(BusPrefab, level, new Vector3(14f, 0.05f, -40f), 0f).Spline = avenue;
            // The school zone is centered on the avenue at z 40. Its 8 by 20 trigger spans x 10 to
            // 18 and z 30 to 50, on the line the bus drives, and SpeedZone sets a speed of 10
            // there.
            GameObject zone = Make.Object("School Zone", level, new Vector3(14f, 1f, 40f), typeof(BoxCollider));
            zone.GetComponent<BoxCollider>().isTrigger = true;
            zone.GetComponent<BoxCollider>().size = new Vector3(8f, 2f, 20f);
            Make.Add<SpeedZone>(zone, z => z.Speed = 10f);

            // Two 4 by 3 by 4 trigger boxes at z 60. The van starts at (-22, 20) facing +z, in
            // line with Turn Right 40 ahead.
            Waypoint(level, "Turn Right", new Vector3(-22f, 0f, 60f), 90f);
            Waypoint(level, "Turn Left", new Vector3(-12f, 0f, 60f), 0f);
            Place(VanPrefab, level, new Vector3(-22f, 0.05f, 20f), 0f);
            Place(ParkedPrefab, level, new Vector3(-3f, 0.05f, 25f), 0f);
            // The second parked car, at (24, 10), is turned into the armored car by Turret.
            Turret(Place(ParkedPrefab, level, new Vector3(24f, 0.05f, 10f), 0f));

            // The first star, at level 1, allows one back car. The second, at level 3, adds one
            // front car and scores 300 instead of 100.
            Make.Add<PoliceController>(Make.Object("Police", level), p =>
            {
                p.WantedStars.Add(new PoliceController.WantedStar { Level = 1f, MaxBackPolice = 1, Score = 100, ScoreText = "Wanted" });
                p.WantedStars.Add(new PoliceController.WantedStar { Level = 3f, MaxBackPolice = 1, MaxFrontPolice = 1, Score = 300, ScoreText = "Most wanted" });
                p.MaxBustedDistance = 20f;
                p.BustedSpeedPerCar = 0.5f;
                p.BustedReturnSpeed = -0.25f;
                p.BustedPlayerMaxSpeed = 10f;
                p.BustedMinStars = 0;
                p.PoliceLayers = LayerMask.GetMask("Police");
                p.WantedLevelReductionCooldown = 5f;
                p.WantedLevelReductionSpeed = 0.2f;
                p.WantedLevelReductionRadius = 30f;
            });
            PoliceSpawn(level, "Back Police", new Vector3(2f, 0.05f, -75f), 0f, PoliceSpawner.PoliceSpawnerType.Back);
            PoliceSpawn(level, "Front Police", new Vector3(-6f, 0.05f, 200f), 180f, PoliceSpawner.PoliceSpawnerType.Front);
            // This back spawner sits at (-14, -65), the same spot as the broken-down van box. The
            // box is on the Traffic layer, which is part of the spawner's BlockLayers, so the van
            // covers it. The box is 2 high with its center at y 1, so it spans 0 to 2.
            PoliceSpawn(level, "Blocked Police", new Vector3(-14f, 0.05f, -65f), 0f, PoliceSpawner.PoliceSpawnerType.Back);
            GameObject van = Make.Object("Broken-down Van", level, new Vector3(-14f, 1f, -65f), typeof(BoxCollider));
            van.GetComponent<BoxCollider>().size = new Vector3(2f, 2f, 4f);
            van.layer = Layer("Traffic");

            foreach (InfiniteLevelModule module in level.GetComponentsInChildren<InfiniteLevelModule>(true))
            {
                // The holder sits at 80% of EndMarker's local z, for example z 80 for an end
                // marker at z 100. A roadblock car cloned under it and turned 90° across the road
                // is recorded in a CarPlaceholder for the module, then destroyed at once, so the
                // placeholder is all that remains of it.
                Transform block = Make.Object("Roadblock", module.transform, new Vector3(0f, 0f, module.EndMarker.localPosition.z * 0.8f)).transform;
                ParkedCar car = UnityEngine.Object.Instantiate(RoadblockPrefab, block);
                car.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
                module.CarPlaceholders.Add(new CarPlaceholder(car, module));
                UnityEngine.Object.DestroyImmediate(car.gameObject);
                // The Roadblock needs at least one wanted star.
                Make.Add<Roadblock>(block.gameObject, r => r.WantedStarRequirement = 1);
            }

            Person<Pedestrian>("Walker", level, new Vector3(-12f, 0f, 24f), p =>
            {
                p.IdleLines = new[] { "Nice day.", "Where is my bus?" };
                p.DieLines = new[] { "Aaargh!" };
            });
            Person<Pedestrian>("Jogger", level, new Vector3(3f, 0f, 45f), p =>
            {
                p.IdleLines = new[] { "Keep going!" };
                p.DieLines = new[] { "Ouch!" };
            });
            // The starter gets DissapearOnLevelEnter added after Person returns it. The driver, a
            // PlayerPedestrian, gets EnterCarOnLevelEnter the same way.
            Person<Pedestrian>("Starter", level, new Vector3(3f, 0f, 5f), p => p.IdleLines = new[] { "Ready, set..." })
                .gameObject.AddComponent<DissapearOnLevelEnter>();
            Person<PlayerPedestrian>("Driver", level, new Vector3(-3f, 0f, 0f), p =>
            {
                // Equal minimum and maximum fix the driver's idle speech time at 6 seconds.
                p.IdleSpeakMinTime = 6f;
                p.IdleSpeakMaxTime = 6f;
                p.CarIdleLines = new[] { "Let's roll." };
                p.CarCarCollisionLines = new[] { "Oops." };
                p.CarPedestrianCollisionLines = new[] { "Sorry!" };
            }).gameObject.AddComponent<EnterCarOnLevelEnter>();
        }

        static partial void AddToMenuLevelWorld(Transform level)
        {
            // This WorldLog sits on the Menu Police object, and its menu branch counts police cars
            // against this Limit of 2.
            Make.Add<MenuPoliceController>(Make.Object("Menu Police", level, typeof(WorldLog)), m => m.Limit = 2);
            Make.Object("LevelZoneCache", level, typeof(LevelZoneCache));
            // The Near and Front zones share one center and a radius of 40. The rush car at (-40,
            // -80) and the parked car at (0, -80) are 30 and 10 from the center (-10, -80), so
            // both lie inside. The rush car's yaw of 90 faces it toward +x, toward the parked car.
            foreach (LevelZone.ZoneType type in new[] { LevelZone.ZoneType.Near, LevelZone.ZoneType.Front })
            {
                GameObject zone = Make.Object(type + "Zone", level, new Vector3(-10f, 0f, -80f), typeof(SphereCollider));
                zone.GetComponent<SphereCollider>().isTrigger = true;
                zone.GetComponent<SphereCollider>().radius = 40f;
                Make.Add<LevelZone>(zone, z => z.Type = type);
            }
            Place(RushPrefab, level, new Vector3(-40f, 0.05f, -80f), 90f);
            Place(ParkedPrefab, level, new Vector3(0f, 0.05f, -80f), 90f);
            // PoliceSpawn first fills Prefabs with PolicePrefab and returns the spawner. Replacing
            // the first entry makes these spawners use the patrol clone, whose desired speed is 0.
            PoliceSpawn(level, "Showroom Police", new Vector3(-30f, 0.05f, -10f), 0f, PoliceSpawner.PoliceSpawnerType.Back).Prefabs[0] = PatrolPrefab.gameObject;
            PoliceSpawn(level, "Street Police", new Vector3(30f, 0.05f, -10f), 0f, PoliceSpawner.PoliceSpawnerType.Front).Prefabs[0] = PatrolPrefab.gameObject;
        }

        private static T Place<T>(T prefab, Transform level, Vector3 position, float yaw) where T : Component
        {
            // Clones under the level and returns the T component on the clone. The name is reset
            // to drop the "(Clone)" suffix Instantiate adds, and the rotation is yaw only.
            T car = UnityEngine.Object.Instantiate(prefab.gameObject, level).GetComponent<T>();
            car.name = prefab.name;
            car.transform.localPosition = position;
            car.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return car;
        }

        /// <summary>Puts a turret (and a barrel on it) on a car, aimed by TurretControl at cars in range.</summary>
        private static void Turret(Car car)
        {
            car.name = "Armored Car";
            // The turret sits 1.6 above the car's origin, and the barrel 0.2 above and 0.5 ahead
            // of the turret, so turning the turret carries the barrel. Targets are Car-layer
            // objects 3 to 40 away.
            Transform turret = Make.Object("Turret", car.transform, new Vector3(0f, 1.6f, 0f)).transform;
            Transform barrel = Make.Object("Barrel", turret, new Vector3(0f, 0.2f, 0.5f)).transform;
            Make.Add<TurretControl>(car.gameObject, t =>
            {
                t.Turret = turret;
                t.Barrel = barrel;
                t.TurretSpeed = 4f;
                t.BarrelSpeed = 4f;
                t.TurretLimit = 120f;
                t.BarrelUpperLimit = 30f;
                t.BarrelLowerLimit = 10f;
                t.TargetMinRange = 3f;
                t.TargetMaxRange = 40f;
                t.TargetMask = LayerMask.GetMask("Car");
            });
        }

        private static void Spawner(Transform level, string name, Vector3 position, float yaw, params GameObject[] prefabs)
        {
            // The params array lets each City spawner pass a single prefab. Every spawner gets the
            // same timings and a desired speed of 35.
            GameObject go = Make.Object(name, level, position, typeof(LevelZoneRegisty));
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            Make.Add<TrafficSpawner>(go, s =>
            {
                s.Prefabs = prefabs;
                s.MinPlayerDistance = 30f;
                s.SpawnRange = 1f;
                s.SpawnBlockRange = 12f;
                s.SpawnBlockCount = 3;
                s.StartingSpawnDelay = 1f;
                s.MinSpawnTime = 2f;
                s.MaxSpawnTime = 4f;
                s.StartingSpeedMinRatio = 0.1f;
                s.StartingSpeedMaxRatio = 0.2f;
                s.MaxStartingSpeed = 10f;
                s.DesiredSpeed = 35f;
            });
        }

        private static void Waypoint(Transform level, string name, Vector3 position, float angle)
        {
            // A 4 by 3 by 4 trigger with a single angle and an empty list of waypoints to ignore.
            GameObject go = Make.Object(name, level, position, typeof(BoxCollider));
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = new Vector3(4f, 3f, 4f);
            Make.Add<TrafficWaypoint>(go, w => w.Angles = new[] { new TrafficWaypoint.WaypointAngle { Angle = angle, WaypointsToIgnore = new TrafficWaypoint[0] } });
        }

        private static PoliceSpawner PoliceSpawn(Transform level, string name, Vector3 position, float yaw, PoliceSpawner.PoliceSpawnerType type)
        {
            // Returns the spawner so callers can change Prefabs. Spawned cars get the level as
            // Parent, starting speeds from 4 to 8, and Bodies as blocking layers.
            GameObject go = Make.Object(name, level, position, typeof(LevelZoneRegisty));
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            return Make.Add<PoliceSpawner>(go, s =>
            {
                s.Prefabs = new[] { PolicePrefab.gameObject };
                s.Parent = level;
                s.MinStartingSpeed = 4f;
                s.MaxStartingSpeed = 8f;
                s.MinDelay = 1f;
                s.Type = type;
                s.BlockLayers = Bodies;
            });
        }
    }

    /// <summary>
    /// The host's readout of the world: once a second in a level (from the Level state on), traffic,
    /// police, pedestrians and damage; in the menu, the police its crashes called.
    /// </summary>
    public class WorldLog : MonoBehaviour
    {
        /// <summary>
        /// Time.time at which the next check may run. It starts at 0, so the first Update checks.
        /// </summary>
        private float next;
        /// <summary>
        /// The last menu count printed, so a menu line appears only when the count changes. It
        /// starts at 0, so nothing prints while no police car exists.
        /// </summary>
        private int menuPolice;

        /// <summary>
        /// The menu branch comes first: while MenuPoliceController.Instance exists, the level line
        /// is never printed. The level line also needs a player car, a police controller and a
        /// state at or past Level in the State enum's order.
        /// </summary>
        private void Update()
        {
            PlayerCar car = PlayerCar.Instance;
            PoliceController police = PoliceController.Instance;
            if (Time.time < next)
            {
                return;
            }
            // The next time is set before the checks, so a second that prints nothing still waits
            // a full second. At Time.time 3.2 the next check is at 4.2.
            next = Time.time + 1f;
            if (MenuPoliceController.Instance)
            {
                // FindObjectsOfType skips inactive objects, so the police templates under the
                // inactive prefab root are not counted.
                int called = FindObjectsOfType<PoliceCar>().Length;
                if (called != menuPolice)
                {
                    menuPolice = called;
                    Debug.Log("world: menu police called " + called + " of " + MenuPoliceController.Instance.Limit);
                }
                return;
            }
            if (!car || !police || StateManager.Instance.State < State.Level)
            {
                return;
            }
            // Groups live traffic cars by object name and sorts the names, giving text like "Bus
            // x1 Sedan x2". Place resets clone names, so placed cars group under their prefab's
            // name.
            string cars = string.Join(" ", FindObjectsOfType<TrafficCar>().GroupBy(c => c.name).OrderBy(g => g.Key).Select(g => g.Key + " x" + g.Count()));
            // InvariantCulture keeps a dot as the decimal mark whatever the locale. Officers on
            // foot are those without a CurrentCar, and killed pedestrians read 0 without
            // LevelStats. The suffix reads burning while Exploding is set, exploded when Exploded
            // is set, and nothing otherwise.
            Debug.Log(string.Format(CultureInfo.InvariantCulture,
                "world: traffic {0}/{1} [{2}] | wanted {3:0.0} star {4} police front {5} back {6} officers on foot {7} busted {8:0.00} | pedestrians killed {9} | damage {10:0.0}{11}",
                TrafficController.Instance.SpawnCount, TrafficController.Instance.SpawnLimit, cars, police.WantedLevel, police.CurrentWantedStar,
                police.FrontPoliceCars.Count, police.BackPoliceCars.Count, police.Police.Count(p => !p.CurrentCar), police.Busted,
                LevelStats.Instance ? LevelStats.Instance.PedestriansKilled.Count : 0, car.Damage, car.Exploding ? " burning" : car.Exploded ? " exploded" : string.Empty));
        }
    }
}
