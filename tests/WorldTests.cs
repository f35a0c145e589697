// The world's jobs through the game: traffic, police, pedestrians and damage, started from the
// menus into City (or the menu level) and driven by the host's commands and the game's own rules.
using System.Linq;
using Crossing.Effects;
using Crossing.Host;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Traffic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Crossing.Tests
{
    public class WorldTests
    {
        /// <summary>Starts the game, loads City through the menus and enters the Level state.</summary>
        private static void City()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            // PlayButton is clicked twice, with 60 frames before each click, to get from the main
            // screen to the intro wait screen with the player car in place.
            Game.Do("frames 60", "click PlayButton", "frames 60", "click PlayButton");
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is IntroWaitScreen && PlayerCar.Instance));
            // Throttle is held only until the state reaches Level and is released afterwards, so
            // each test starts with forward at zero.
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => StateManager.Instance.State == State.Level));
            Game.Do("axis forward 0");
        }

        private static T Named<T>(string name) where T : Component
        {
            // Returns the first component of type T whose GameObject has the given name, or null.
            // FindObjectsOfType skips inactive objects, so disabled or pooled objects are never
            // matched.
            return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        }

        /// <summary>Sets a car down at a place, facing +Z (or turned by yaw), at rest.</summary>
        private static void Put(Car car, Vector3 position, float yaw = 0f)
        {
            car.transform.position = position;
            car.transform.rotation = Quaternion.Euler(0f, yaw, 0f);
            // Both velocities are cleared so that motion from before the move does not carry over
            // into the new spot.
            car.Rigidbody.velocity = Vector3.zero;
            car.Rigidbody.angularVelocity = Vector3.zero;
        }

        private static DialogEffect Bubble(string line)
        {
            // Matches a dialog bubble by the text of its first child Text component; yields null
            // when no active bubble shows the line.
            return Object.FindObjectsOfType<DialogEffect>().FirstOrDefault(d => d.GetComponentInChildren<Text>().text == line);
        }

        private static bool Said(string line)
        {
            return Bubble(line) != null;
        }

        [Fact]
        public void TrafficSpawnsAndEachKindDrivesByItsRule()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            SplineCar bus = Named<SplineCar>("Bus");
            WaypointCar van = Named<WaypointCar>("Van");
            // The bus starts at a desired speed of 18. Once it is inside a speed zone and given
            // two seconds, it drops to 10, with its real speed allowed 5 either way.
            Assert.True(Game.RunUntil(() => bus.transform.position.z > 10f));
            Assert.Equal(18f, bus.DesiredSpeed);
            Assert.InRange(bus.CarController.speed, 13f, 23f);
            Assert.True(Game.RunUntil(() => bus.SpeedZone));
            Game.Do("seconds 2");
            Assert.Equal(10f, bus.DesiredSpeed);
            Assert.InRange(bus.CarController.speed, 5f, 15f);
            // An x within 0.5 of 14 shows that the bus stayed on its spline while it slowed.
            Assert.InRange(bus.transform.position.x, 13.5f, 14.5f);

            // The van has to be past z 62 and east of x -14, which is where its right-then-left
            // waypoints lead.
            Assert.True(van.transform.position.z > 62f && van.transform.position.x > -14f, "the van turned right and then left");
            // The waypoint's first angle is rewritten and the van is set down facing -Z nearby, so
            // its position three seconds later shows its path under the changed waypoint.
            Named<TrafficWaypoint>("Turn Right").Angles[0].Angle = -180f;
            Put(van, new Vector3(-20.5f, 0.05f, 63f), 180f);
            Game.Do("seconds 3");
            Assert.InRange(van.transform.position.x, -22.5f, -21.5f);
            Assert.Contains(Object.FindObjectsOfType<NormalCar>(), c => c.name == "Sedan");
            Assert.Contains(Object.FindObjectsOfType<RushCar>(), c => c.name == "Rush Car" && c.GasInput == 1f);
            // At least two cars must have spawned by now, but never more than the controller's
            // limit.
            Assert.InRange(TrafficController.Instance.SpawnCount, 2, TrafficController.Instance.SpawnLimit);
        }

        [Theory]
        [InlineData("none", 2, 3)]
        [InlineData("cap", 1, 1)]
        [InlineData("count", 0, 0)]
        [InlineData("player", 0, 0)]
        [InlineData("front", 0, 0)]
        public void TrafficSpawnerWaitsForItsConditions(string hold, int min, int max)
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            TrafficSpawner spawner = Named<TrafficSpawner>("Lane Spawner");
            // The other spawner and this spawner's earlier cars are removed, so that only new
            // spawns from Lane Spawner count. With Logging on, each spawn writes the exact line
            // that is counted below.
            Object.Destroy(Named<TrafficSpawner>("Oncoming Spawner").gameObject);
            spawner.Spawns.ForEach(s => Object.Destroy(s));
            spawner.Logging = true;
            switch (hold)
            {
                case "cap": TrafficController.Instance.SpawnLimit = 1; break;
                case "count": spawner.SpawnBlockCount = 0; break;
                case "player": Put(PlayerCar.Instance, new Vector3(-6f, 0.05f, -50f)); break;
                case "front": Put(PlayerCar.Instance, new Vector3(-6f, 0.05f, -110f)); break;
            }
            // The log is cleared so that only spawns from the next 10 seconds are counted.
            Game.Log.Clear();
            Game.Do("seconds 10");
            Assert.InRange(Game.Log.Count(l => l == "Lane Spawner - spawned."), min, max);
        }

        [Fact]
        public void TrafficSpawnerWaitsItsStartingDelayFromWhenTheLevelLoads()
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            Game.Do("frames 60", "click PlayButton", "frames 60", "click PlayButton");
            Assert.True(Game.RunUntil(() => Named<TrafficSpawner>("Lane Spawner")));
            TrafficSpawner spawner = Named<TrafficSpawner>("Lane Spawner");
            // The time is taken when the spawner first exists, which is the nearest visible point
            // to the level load; the first spawn must come more than 3 s after it.
            float loaded = Time.time;
            Assert.True(Game.RunUntil(() => spawner.Spawns.Count > 0, 600));
            Assert.True(Time.time - loaded > 3f, "the starting delay and the shortest interval");
        }

        [Fact]
        public void NormalCarBrakesForTheCarAheadAndCrashedCarsAreDespawnedOutOfRange()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            ParkedCar parked = Named<ParkedCar>("Parked Car");
            // A new sedan is placed behind the parked car. After 8 seconds it must name that car
            // as its obstacle, be nearly stopped 4–12 units behind it, and have done the parked
            // car no damage.
            NormalCar sedan = Object.Instantiate(Scenes.SedanPrefab.gameObject, new Vector3(-3f, 0.05f, -15f), Quaternion.identity).GetComponent<NormalCar>();
            Game.Do("seconds 8");
            Assert.Same(parked.gameObject, sedan.Obstacle);
            Assert.True(sedan.CarController.speed < 1f);
            Assert.InRange(parked.transform.position.z - sedan.transform.position.z, 4f, 12f);
            Assert.Equal(0f, parked.Damage);

            WaypointCar van = Named<WaypointCar>("Van");
            van.Crashed = true;
            Game.Do("frames 10");
            // Unity's bool conversion of a destroyed object is false, so these asserts show
            // whether the van has been despawned.
            Assert.True(van, "a crashed car stays while it is near");
            // Moving the player to z -150 takes the crashed van out of both zones, and it is then
            // gone within 10 frames.
            Put(PlayerCar.Instance, new Vector3(0f, 0.05f, -150f));
            Game.Do("frames 10");
            Assert.False(van, "a crashed car out of the near and front zones is despawned");
        }

        [Fact]
        public void PoliceChaseAndBustAPlayerWhoStopped()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            // Temporary score events are logged as "score <text> <score>" so that the Wanted bonus
            // of 100 can be found in the log.
            LevelScore.Instance.OnTempScoreAdd.AddListener(e => Game.Log.Add("score " + e.Text + " " + e.Score));
            PoliceController.Instance.Add(1.5f);
            Game.Do("frames 2");
            Assert.True(PoliceController.Instance.WantedStars[0].Active);
            Assert.False(PoliceController.Instance.WantedStars[1].Active);
            Assert.Contains("score Wanted 100", Game.Log);
            PoliceCar police = Assert.Single(PoliceController.Instance.BackPoliceCars).GetComponent<PoliceCar>();
            Assert.Empty(PoliceController.Instance.FrontPoliceCars);
            // With precision 0 the values are rounded before comparing, so the police car only has
            // to sit near x 2.
            Assert.Equal(2f, police.transform.position.x, 0);

            // The test waits for two officers to be out of their car, after which a Busted game
            // over must follow.
            Assert.True(Game.RunUntil(() => PoliceController.Instance.Police.Count(p => !p.CurrentCar) == 2, 1500));
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is GameOverScreen, 600));
            Assert.Equal("Busted", ((GameOverScreen)GameMenu.Instance.CurrentScreen).Reason);
            Assert.Equal(1f, PoliceController.Instance.Busted);
            // No officer fires during an arrest at the first star.
            Assert.All(PoliceController.Instance.Police, p => Assert.False(p.ShootAtPlayerCar));
        }

        [Fact]
        public void SecondStarSendsPoliceAheadTooAndOfficersShootFromIt()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            // The officer stands ahead of the player at z 16, turned to face -Z.
            Police officer = Object.Instantiate(Scenes.OfficerPrefab.gameObject, new Vector3(0f, 0f, 16f), Quaternion.Euler(0f, 180f, 0f)).GetComponent<Police>();
            PoliceController.Instance.Add(1f);
            Game.Do("seconds 2");
            Assert.False(officer.ShootAtPlayerCar);
            Assert.Equal(0f, PlayerCar.Instance.Damage, 1);

            // After the further Add(2), the current star index is 1, the second star. A police car
            // now appears ahead as well, and the same officer starts shooting, dealing at least 8
            // damage.
            PoliceController.Instance.Add(2f);
            Game.Do("frames 2");
            Assert.Equal(1, PoliceController.Instance.CurrentWantedStar);
            Assert.Single(PoliceController.Instance.FrontPoliceCars);
            Game.Do("seconds 2");
            Assert.True(officer.ShootAtPlayerCar);
            Assert.True(PlayerCar.Instance.Damage >= 8f, "the officer's pistol hits the player's car");
        }

        [Theory]
        [InlineData(1f, 0)]
        [InlineData(3f, 1)]
        public void RoadblocksStandOnlyAtTheirStar(float wanted, int roadblocks)
        {
            City();
            // The police spawners are removed first, so roadblock cars are the only police cars
            // that can appear.
            foreach (PoliceSpawner spawner in Object.FindObjectsOfType<PoliceSpawner>())
            {
                Object.Destroy(spawner.gameObject);
            }
            Game.Do("frames 1");
            PoliceController.Instance.Add(wanted);
            Game.Do("axis forward 1", "seconds 5", "axis forward 0", "frames 10");
            ParkedCar[] blocks = Object.FindObjectsOfType<ParkedCar>().Where(c => c.name == "Roadblock Car").ToArray();
            // Roadblocks must exist exactly when the row expects some, and every one of them must
            // be registered as a police car.
            Assert.Equal(roadblocks > 0, blocks.Length > 0);
            Assert.All(blocks, b => Assert.Contains(b, PoliceController.Instance.PoliceCars));
        }

        [Fact]
        public void WantedLevelHoldsWhilePoliceAreNearAndThenDecays()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            // Removing the spawners leaves the hand-placed officer as the only police near the
            // player.
            foreach (PoliceSpawner spawner in Object.FindObjectsOfType<PoliceSpawner>())
            {
                Object.Destroy(spawner.gameObject);
            }
            Game.Do("frames 1");
            Police officer = Object.Instantiate(Scenes.OfficerPrefab.gameObject, new Vector3(8f, 0f, 10f), Quaternion.identity).GetComponent<Police>();
            PoliceController.Instance.Add(1.5f);
            // While the officer is close, the wanted level stays at exactly 1.5 for 8 seconds.
            Game.Do("seconds 8");
            Assert.Equal(1.5f, PoliceController.Instance.WantedLevel);

            Object.Destroy(officer.gameObject);
            // Even after the officer is gone, the level holds for another 4.5 seconds before it
            // starts to fall.
            Game.Do("seconds 4.5");
            Assert.Equal(1.5f, PoliceController.Instance.WantedLevel);
            Assert.True(Game.RunUntil(() => PoliceController.Instance.CurrentWantedStar == -1, 240));
            // The level is read as soon as no star is current (index -1), and it must then lie
            // between 0.9 and 1.
            Assert.InRange(PoliceController.Instance.WantedLevel, 0.9f, 1f);
        }

        [Fact]
        public void MenuCrashCallsPoliceUpToTheLimit()
        {
            Game.Start();
            // In the menu level, the rush car's crash into the parked car calls in police.
            Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<PoliceCar>().Length > 0));
            Assert.True(Named<RushCar>("Rush Car").Damage > 0f, "the rush car hit the parked car");
            Assert.Equal(MenuPoliceController.Instance.Limit, Object.FindObjectsOfType<PoliceCar>().Length);
            Game.Do("seconds 2");
            // A manual Spawn at the limit must not add another police car.
            MenuPoliceController.Instance.Spawn();
            Assert.Equal(MenuPoliceController.Instance.Limit, Object.FindObjectsOfType<PoliceCar>().Length);
        }

        [Fact]
        public void RunOverPedestrianDiesWithRagdollBalloonAndStats()
        {
            City();
            PlayerPedestrian driver = PlayerPedestrian.Instance;
            // The player pedestrian must be both in the car and among its passengers.
            Assert.Same(PlayerCar.Instance, driver.CurrentCar);
            Assert.Contains(driver, PlayerCar.Instance.Passangers);
            Assert.False(Named<Pedestrian>("Starter"), "the starter left when the level began");

            Pedestrian jogger = Named<Pedestrian>("Jogger");
            // The car is set in line with the jogger and driven forward until he dies. The kill is
            // recorded once, and every ragdoll body becomes non-kinematic so that it falls under
            // physics.
            Put(PlayerCar.Instance, new Vector3(3f, 0.05f, 20f));
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => jogger.Dead, 300));
            Assert.Single(LevelStats.Instance.PedestriansKilled);
            Assert.All(jogger.Rigidbodies, r => Assert.False(r.isKinematic));
            Assert.True(Game.RunUntil(() => Said("Sorry!"), 30), "the passenger speaks of the hit");
            // After the hit, the head moves to the Ghosts layer and a balloon joint is tied to the
            // lower right arm before the body is removed.
            Assert.True(Game.RunUntil(() => jogger.Head.gameObject.layer == LayerMask.NameToLayer("Ghosts"), 150));
            SpringJoint balloon = Object.FindObjectsOfType<SpringJoint>().Single(j => j.name == "Balloon");
            Assert.Same(jogger.LowerArmRight.GetComponent<Rigidbody>(), balloon.connectedBody);
            Assert.True(Game.RunUntil(() => !jogger, 900), "the body disappears");
        }

        [Fact]
        public void PedestriansSpeakOnFootAndPassengersCannotDie()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            Pedestrian walker = Named<Pedestrian>("Walker");
            // The walker has to say one of its own idle lines, and the driver has to say "Let's
            // roll." from inside the car.
            Assert.True(Game.RunUntil(() => walker.IdleLines.Any(Said), 300));
            Assert.True(Game.RunUntil(() => Said("Let's roll."), 300), "the driver talks in the car");
            DialogEffect bubble = Bubble("Let's roll.");
            // Calling Die on the player pedestrian while it is a passenger must leave it alive.
            PlayerPedestrian.Instance.Die();
            Assert.False(PlayerPedestrian.Instance.Dead);

            // The blast is centred on the walker and kills him at once, while the jogger, farther
            // away, survives.
            EffectsFactory.Explosion(walker.transform.position, 3f, 1000f, 0f);
            Assert.True(walker.Dead);
            Assert.False(Named<Pedestrian>("Jogger").Dead, "out of the blast");

            // Others keep speaking, so follow one bubble back into the pool and take it out again.
            Assert.True(Game.RunUntil(() => !bubble.gameObject.activeSelf, 600));
            // Counting with inactive children included gives the full pool, so an unchanged count
            // after ChatDialog shows that a pooled bubble was reused. Its alpha of 1 shows it
            // comes back fully opaque.
            int pooled = EffectInterface.Instance.GetComponentsInChildren<DialogEffect>(true).Length;
            EffectInterface.Instance.ChatDialog(PlayerCar.Instance.transform, "Again!", Color.white);
            Assert.Equal(pooled, EffectInterface.Instance.GetComponentsInChildren<DialogEffect>(true).Length);
            Assert.Equal(1f, Bubble("Again!").GetComponentInChildren<CanvasRenderer>().GetColor().a);
        }

        [Fact]
        public void CrashBlowsUpTheBusAndItsBlastWastesThePlayer()
        {
            City();
            SplineCar bus = Named<SplineCar>("Bus");
            // Smoke prefabs are emptied so the Fire and Sparks checks below cannot match smoke
            // objects.
            bus.SmokePrefabs = new GameObject[0];
            // The player car is set at x 14 facing -Z, head-on in the bus's lane, and driven until
            // the bus takes damage.
            Put(PlayerCar.Instance, new Vector3(14f, 0.05f, 45f), 180f);
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => bus.Damage > 0f, 300));
            Game.Do("axis forward 0");
            Assert.True(bus.Exploding, "past its limit the car burns");
            Assert.True(PlayerCar.Instance.Damage > 5f);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Fire");
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Sparks");
            Assert.True(Game.RunUntil(() => Said("Oops.") && Said("My car!"), 30), "the passenger and the burning car speak");
            // The wanted level is still 0 while the bus burns, and rises to 1.5 only once the bus
            // is destroyed and leaves a single wreck.
            Assert.Equal(0f, PoliceController.Instance.WantedLevel);

            Assert.True(Game.RunUntil(() => !bus, 120));
            Assert.Single(Object.FindObjectsOfType<DestroyedCar>());
            Assert.Equal(1.5f, PoliceController.Instance.WantedLevel);
            // The bus's blast sets the player car exploding, which ends the game as Wasted and
            // finally leaves the car black.
            Assert.True(PlayerCar.Instance.Exploding);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is GameOverScreen, 10));
            Assert.Equal("Wasted", ((GameOverScreen)GameMenu.Instance.CurrentScreen).Reason);
            Assert.True(Game.RunUntil(() => PlayerCar.Instance.Exploded, 120));
            Assert.Equal(Color.black, PlayerCar.Instance.GetComponent<MeshRenderer>().material.color);
        }

        [Fact]
        public void ProjectileBlastDamagesByDistanceAndTheTurretAims()
        {
            City();
            Game.Do("axis forward 1", "axis back 1");
            TurretControl turret = Named<TurretControl>("Armored Car");
            Game.Do("seconds 1");
            Assert.Same(PlayerCar.Instance, turret.Target);
            // localEulerAngles.y is in the range 0–360, so a value above 200 is a turn to the left
            // wrapped past 180.
            Assert.True(turret.Turret.localEulerAngles.y > 200f, "the turret turned left, toward the player");

            ParkedCar parked = Named<ParkedCar>("Parked Car");
            Put(PlayerCar.Instance, new Vector3(1f, 0.05f, 18f));
            // The projectile lands at x -3 beside the parked car. The player, 4 units away, takes
            // between 1 and 50 damage without exploding.
            Object.Instantiate(Scenes.ProjectilePrefab.gameObject, new Vector3(-3f, 0.7f, 18f), Quaternion.identity);
            Game.Do("frames 30");
            Assert.True(parked.Exploding);
            Assert.InRange(PlayerCar.Instance.Damage, 1f, 50f);
            Assert.False(PlayerCar.Instance.Exploding, "farther from the blast, less damage");

            // At z 0 the player has the wreck in front, so the wreck stays for 3 seconds.
            Put(PlayerCar.Instance, new Vector3(10f, 0.05f, 0f));
            Assert.True(Game.RunUntil(() => !parked, 120));
            DestroyedCar wreck = Assert.Single(Object.FindObjectsOfType<DestroyedCar>());
            Game.Do("seconds 3");
            Assert.True(wreck, "a wreck in front stays");
            // Moving the player to z 200 leaves the wreck behind; it must last 9.5 seconds and be
            // gone soon after, which is 10 s after it was last in front.
            Put(PlayerCar.Instance, new Vector3(10f, 0.05f, 200f));
            Game.Do("seconds 9.5");
            Assert.True(wreck);
            Assert.True(Game.RunUntil(() => !wreck, 120), "the wreck is cleaned up 10 s after it was last in front");

            float damage = PlayerCar.Instance.Damage;
            // A second collider is added to the player car so the blast reaches it through two
            // colliders.
            new GameObject("Bumper", typeof(BoxCollider)).transform.SetParent(PlayerCar.Instance.transform, false);
            EffectsFactory.Explosion(PlayerCar.Instance.transform.position - Vector3.right * 2f, 4f, 0f, 10f);
            // The expected 5 equals 10 × (1 − 2/4): the last argument, scaled by the car's
            // distance of 2 against the 4 passed before it. The extra collider must not add a
            // second hit.
            Assert.Equal(damage + 5f, PlayerCar.Instance.Damage, 3);
        }
    }
}
