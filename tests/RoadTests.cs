/*
 * Play tests for loading, the level intro, keyboard, touch and tilt driving, resets, the rules
 * that end a run, the endless road generator, level zones, the dead-pedestrian camera view and
 * prop placeholders. Play, ToIntro and Drive build on each other: Play boots and starts the first
 * level with PlayerCars[1] and Hats[0], ToIntro waits for the intro with a spawned car, and Drive
 * presses Forward after 2.1 s and waits until the car can be controlled. Tests script the game
 * with Game.Do, poll it with Game.RunUntil and read the menus, the StateManager and
 * InfiniteLevelGenerator.InfiniteInstance. Car reads PlayerCar.Instance on each access, so it
 * always gives the car that currently exists.
 */
using System.Collections.Generic;
using System.Linq;
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Interface;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Utility.Pools;
using UnityEngine;
using Xunit;

namespace Crossing.Tests
{
    public class RoadTests
    {
        private static PlayerCar Car => PlayerCar.Instance;

        /// <summary>Boots with the input type, chooses the Taxi and the Party Hat, and plays the first level.</summary>
        private static void Play(InputType input = InputType.Keyboard)
        {
            Game.Start();
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            // The input type is set before the level loads, so the run uses matching controls.
            Settings.Values.InputType = input;
            LevelConfigurator.Instance.PlayerCar = Host.Scenes.PlayerCars[1];
            LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat] = Host.Scenes.Hats[0];
            // The first PlayButton leads to the levels screen; after 20 frames the second one
            // plays the level.
            Game.Do("click PlayButton");
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is LevelsScreen));
            Game.Do("frames 20", "click PlayButton");
        }

        /// <summary>Plays and waits for the intro with the car spawned.</summary>
        private static void ToIntro(InputType input = InputType.Keyboard)
        {
            Play(input);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is IntroWaitScreen && Car));
        }

        /// <summary>On to the run, once the launch has handed the car over.</summary>
        private static void Drive(InputType input = InputType.Keyboard)
        {
            ToIntro(input);
            // Forward is pressed only after 2.1 s, since the first test shows a forward input in
            // the first frames of the intro is ignored.
            Game.Do("seconds 2.1", "click ForwardButton");
            Assert.True(Game.RunUntil(() => StateManager.Instance.State == State.Level && Car.Controllable));
        }

        [Fact]
        public void PlayingALevelLoadsItBehindTheLoadingScreenAndForwardStartsTheRun()
        {
            Play();
            // Right after Play the loading screen is current, and after 2 frames the state is
            // Loading with a hint taken from its list.
            LoadingScreen loading = Assert.IsType<LoadingScreen>(GameMenu.Instance.CurrentScreen);
            Game.Do("frames 2");
            Assert.Equal(State.Loading, StateManager.Instance.State);
            Assert.True(loading.HintParent.activeSelf);
            Assert.Contains(loading.HintText.text, loading.Hints.Select(h => h.Text));
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is IntroWaitScreen));
            // City is loaded as the only Level, and its intro names the level and the chosen car
            // and hat.
            Assert.Equal("City", LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
            Assert.Single(Object.FindObjectsOfType<Level>());
            LevelIntroScreen intro = Assert.IsType<LevelIntroScreen>(LevelMenu.Instance.CurrentScreen);
            Assert.Equal(State.LevelIntro, StateManager.Instance.State);
            Assert.Equal("Downtown", intro.LevelName.text);
            Assert.Equal("Cause chaos in the endless city traffic.", intro.LevelDescription.text);
            Assert.Equal("Taxi", Car.name);
            Assert.Equal("Party Hat", Car.Attachments[AttachmentSlot.Hat].name);

            // Gas held for 5 frames does not leave the intro wait. After 2 s a forward input
            // starts the run, and the level menu switches to its "Empty" screen.
            Game.Do("axis forward 1", "frames 5");
            Assert.IsType<IntroWaitScreen>(GameMenu.Instance.CurrentScreen);
            Game.Do("axis forward 0", "seconds 2", "axis forward 1", "frames 2");
            Assert.IsType<GameScreen>(GameMenu.Instance.CurrentScreen);
            Assert.Equal("Empty", LevelMenu.Instance.CurrentScreen.name);
            Assert.Equal(State.Level, StateManager.Instance.State);
            // The launch carries the car past z 0.3 by the time it can be controlled.
            Game.Do("axis forward 0", "seconds 0.6");
            Assert.True(Car.Controllable);
            Assert.True(Car.transform.position.z > 0.3f, "the launch moves the car on");
        }

        [Fact]
        public void ALevelSwapShowsAHintAndTheWayBackToTheMenuDoesNot()
        {
            Drive();
            // Swapping to Stunt from inside a run shows a loading hint.
            GameMenu.Instance.Loading<IntroWaitScreen>("Stunt");
            LoadingScreen loading = (LoadingScreen)GameMenu.Instance.CurrentScreen;
            Game.Do("frames 2");
            Assert.True(loading.HintParent.activeSelf);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is IntroWaitScreen));
            // Only the Stunt level remains, and it opens with the fixed module order Straight,
            // Straight, Crossroads, Straight.
            Assert.Equal("Stunt", Assert.Single(Object.FindObjectsOfType<Level>()).Info.Instance.SceneName);
            Assert.Equal("Stunt Zero", ((LevelIntroScreen)LevelMenu.Instance.CurrentScreen).LevelName.text);
            Game.Do("frames 10");
            Assert.Equal(new[] { "Straight", "Straight", "Crossroads", "Straight" }, InfiniteLevelGenerator.InfiniteInstance.SpawnedModules.Select(m => m.name));

            // The way back to the menu shows no hint, loads the Menu scene and removes the car.
            GameMenu.Instance.Loading<MainScreen>();
            Game.Do("frames 2");
            Assert.False(loading.HintParent.activeSelf);
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen));
            Assert.Equal("Menu", LevelParent.Instance.LoadedLevel.Info.Instance.SceneName);
            Assert.Null(PlayerCar.Instance);
        }

        [Fact]
        public void AnIntroTimerStartsTheRunAsForwardDoes()
        {
            ToIntro();
            ((LevelIntroScreen)LevelMenu.Instance.CurrentScreen).Timer = 2.5f;
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is GameScreen, 300));
            Game.Do("frames 2");
            Assert.Equal("Empty", LevelMenu.Instance.CurrentScreen.name);
            Assert.Equal(State.Level, StateManager.Instance.State);
        }

        [Fact]
        public void KeyboardDrivesSteersBrakesAndReversesWithTheCameraFollowing()
        {
            Drive();
            Assert.Equal("Keyboard", GameMenu.Instance.GetComponentInChildren<GameScreen>().ControlsMenu.CurrentScreen.name);
            // Two seconds of gas give more than 30 speed and over 10 m along z, with the camera
            // within 15 m.
            Game.Do("axis forward 1", "seconds 2");
            Vector3 p = Car.transform.position;
            Assert.True(Car.CarController.speed > 30f && p.z > 10f, "gas drives on: " + p);
            Assert.True(Vector3.Distance(CrossingCamera.Instance.transform.position, p) < 15f, "the camera follows");
            // Steering at +1 for 0.5 s moves the car more than 0.5 m towards +x.
            Game.Do("axis steering 1", "seconds 0.5", "axis steering 0");
            Assert.True(Car.transform.position.x > p.x + 0.5f, "steers right");
            // The back axis first brakes the car to a stop and then reverses it, within 400.
            Game.Do("axis forward 0", "axis back 1");
            Assert.True(Game.RunUntil(() => Car.CarController.reversing, 400), "brakes to a stop, then reverses");
            float z = Car.transform.position.z;
            Game.Do("seconds 1");
            Assert.True(Car.transform.position.z < z - 0.5f, "drives backwards");

            Assert.Equal("Chase", CrossingCamera.Instance.Position.Name);
            // Each camera press switches between the Chase and Far positions.
            Game.Do("axis camera 1", "frames 2", "axis camera 0", "frames 2");
            Assert.Equal("Far", CrossingCamera.Instance.Position.Name);
            Game.Do("axis camera 1", "frames 2");
            Assert.Equal("Chase", CrossingCamera.Instance.Position.Name);
        }

        [Theory]
        [InlineData(InputType.Touch, false)]
        [InlineData(InputType.Gyro, false)]
        [InlineData(InputType.Gyro, true)]
        public void TouchAndTiltControlsDriveSteerAndReverse(InputType input, bool simple)
        {
            Drive(input);
            // SimpleControls is set after the run has started, and the controls screen switches to
            // the one named after the input type within 30.
            Settings.Values.SimpleControls = simple;
            cydarel.Interface.Menu controls = GameMenu.Instance.GetComponentInChildren<GameScreen>().ControlsMenu;
            Assert.True(Game.RunUntil(() => controls.CurrentScreen.name == input.ToString(), 30));
            // The Gas button is only pressed without simple controls; the car has to drive on in
            // both cases.
            if (!simple)
            {
                Game.Do("pointer Gas enter", "pointer Gas down");
            }
            Game.Do("seconds 2");
            Assert.True(Car.CarController.speed > 30f && Car.transform.position.z > 10f, "drives on");
            // Steering is a touch at (800, 360) on the Steering area or a tilt of 0.4 on x.
            Game.Do(input == InputType.Touch ? "pointer Steering down 800 360" : "tilt 0.4 0 0", "seconds 0.7");
            Assert.True(Car.transform.position.x > 1f, "steers right");
            // Steering, tilt and gas are released and Brake is held, which brakes and then
            // reverses.
            Game.Do("pointer Steering up", "tilt 0 0 0", "pointer Gas up", "pointer Brake enter", "pointer Brake down");
            Assert.True(Game.RunUntil(() => Car.CarController.reversing, 400), "brakes to a stop, then reverses");
            Assert.True(ControlButton.Brake);
            // Brake is made non-interactable while it is held; releasing it must still clear
            // ControlButton.Brake.
            Host.Program.Find<UnityEngine.UI.Button>("Brake").interactable = false;
            Game.Do("pointer Brake up");
            Assert.False(ControlButton.Brake, "a release lets go of a button that went off while held");
        }

        [Fact]
        public void ResetPutsTheCarBackOnTheRoadOncePerCooldown()
        {
            Drive();
            Game.Do("seconds 3");
            // After 3 s of driving the car is moved to x -12. Reset drops it above the nearest
            // road point: x and z within 0.5 of it and more than 1.5 higher.
            Vector3 expected = ResetTo(new Vector3(-12f, 0f, Car.transform.position.z));
            Vector3 p = Car.transform.position;
            Assert.True(Vector3.Distance(new Vector3(p.x, expected.y, p.z), expected) < 0.5f && p.y > expected.y + 1.5f, "dropped onto the road: " + p);

            // A second reset 1 s later falls within the cooldown, so the car stays within 0.5 of x
            // -12.
            Game.Do("seconds 1");
            ResetTo(new Vector3(-12f, 0f, Car.transform.position.z));
            Assert.InRange(Car.transform.position.x, -12.5f, -11.5f);
        }

        /// <summary>Puts the car off the road and presses reset; returns the nearest road point.</summary>
        private static Vector3 ResetTo(Vector3 position)
        {
            // Velocity is kept. The out point from the nearest spline within 30 m is where the
            // reset should land, and it is returned even when the reset is blocked.
            Car.transform.position = position;
            Assert.NotNull(TrafficController.Instance.NearestSpline(position, 30f, out Vector3 point, out Vector3 direction));
            Game.Do("axis reset 1", "frames 5", "axis reset 0");
            return point;
        }

        [Theory]
        [InlineData("Out of fuel")]
        [InlineData("Coward")]
        public void AnEmptyTankOrStandingStillEndsTheRun(string reason)
        {
            Drive();
            if (reason == "Out of fuel")
            {
                // With 1 fuel, half a second of gas burns some of it while the run goes on; the
                // tank runs dry after that.
                Car.Fuel = 1f;
                Game.Do("axis forward 1", "seconds 0.5");
                Assert.Equal(State.Level, StateManager.Instance.State);
                Assert.True(Car.Fuel < 1f, "driving burns fuel");
            }
            else
            {
                // With an idle time of 2 s, the run is still going after 3 s; the game over
                // arrives later, within the 600 limit.
                Car.IdleDespawnTime = 2f;
                Game.Do("seconds 3");
                Assert.Equal(State.Level, StateManager.Instance.State);
            }
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is GameOverScreen, 600));
            // The game-over screen names the rule that ended the run.
            Assert.Equal(reason, ((GameOverScreen)GameMenu.Instance.CurrentScreen).Reason);
        }

        [Fact]
        public void WaitingLongOnTheIntroDoesNotStrandTheCar()
        {
            ToIntro();
            // Idle time on the intro does not count: after 3 s of waiting the car is not despawned
            // and still drives past z 2.
            Car.IdleDespawnTime = 2f;
            Game.Do("seconds 3", "click ForwardButton", "axis forward 1", "seconds 2");
            Assert.False(Car.Despawned);
            Assert.True(Car.transform.position.z > 2f);
        }

        [Fact]
        public void TheRoadSpawnsAheadDespawnsBehindAndFollowsTheCar()
        {
            Drive();
            InfiniteLevelGenerator road = InfiniteLevelGenerator.InfiniteInstance;
            HashSet<InfiniteLevelModule> seen = new HashSet<InfiniteLevelModule>();
            Game.Do("axis forward 1");
            // The road state is sampled once a second for 14 s of full gas.
            for (int i = 0; i < 14; i++)
            {
                Game.Do("seconds 1");
                seen.UnionWith(road.SpawnedModules);
                InfiniteLevelModule module = road.SpawnedModules.First(m => m.Index == road.PlayerModuleIndex);
                // The car lies inside its module, plus or minus 1 m. PlayerProgress is the module
                // index plus the fraction driven, e.g. index 3 and 5 m into a 20 m module gives
                // 3.25, within 0.05.
                float z = Car.transform.position.z - module.transform.position.z;
                float length = module.EndMarker.position.z - module.transform.position.z;
                Assert.InRange(z, -1f, length + 1f);
                Assert.InRange(road.PlayerProgress - road.PlayerModuleIndex - z / length, -0.05f, 0.05f);
                // The spawned modules run from max(0, player − DespawnModulesBehind) to player +
                // SpawnAhead − 1. With player 6, SpawnAhead 4 and 2 behind, that is indexes 4 to
                // 9.
                Assert.Equal(road.PlayerModuleIndex + road.SpawnAhead - 1, road.SpawnedModules.Last().Index);
                Assert.Equal(Mathf.Max(0, road.PlayerModuleIndex - road.DespawnModulesBehind), road.SpawnedModules[0].Index);
                // Modules abut: each one starts at the previous one's EndMarker.
                for (int j = 1; j < road.SpawnedModules.Count; j++)
                {
                    Assert.Equal(road.SpawnedModules[j - 1].EndMarker.position, road.SpawnedModules[j].transform.position);
                }
            }
            Assert.True(road.PlayerModuleIndex >= 5, "drove through modules: " + road.PlayerModuleIndex);
            // Fewer distinct modules are seen than indexes spawned, and some are inactive, so
            // modules are reused from the pool.
            Assert.True(seen.Count < road.SpawnedModules.Last().Index + 1, "modules are reused from the pool");
            Assert.Contains(seen, m => !m.gameObject.activeSelf);

            // Placeholders are spawned only in active modules. The cones under PlaceholderParent
            // match the placeholders of the spawned modules one for one.
            Assert.All(road.SpawnedModules, m => Assert.All(m.PropPlaceholders, p => Assert.True(p.Spawned)));
            Assert.All(seen.Where(m => !m.gameObject.activeSelf), m => Assert.All(m.PropPlaceholders, p => Assert.False(p.Spawned)));
            int cones = road.PlaceholderParent.Cast<Transform>().Count(t => t.name == Host.Scenes.ConePrefabName);
            Assert.Equal(road.SpawnedModules.Sum(m => m.PropPlaceholders.Count), cones);
        }

        [Fact]
        public void PartsChooseTheirModulesAndTheGeneratorLoopsBackToTheAnchor()
        {
            InfiniteLevelModule a = new GameObject("A").AddComponent<InfiniteLevelModule>();
            InfiniteLevelModule b = new GameObject("B").AddComponent<InfiniteLevelModule>();
            InfiniteLevelSequencePart sequence = new InfiniteLevelSequencePart();
            sequence.Sequence.AddRange(new[] { a, b, a });
            // A sequence part yields its modules in order and is then finished. Modules() lists
            // each distinct module once, in first-seen order, and Reset starts again from the
            // first one.
            Assert.Equal(new[] { a, b, a }, new[] { sequence.Choose(), sequence.Choose(), sequence.Choose() });
            Assert.True(sequence.Finished);
            Assert.Equal(new[] { a, b }, sequence.Modules());
            sequence.Reset();
            Assert.Same(a, sequence.Choose());

            // A random part yields 3 to 5 modules. Pairing each pick with the one before it shows
            // that no module follows itself.
            InfiniteLevelRandomSequencePart random = new InfiniteLevelRandomSequencePart { MinLimit = 3, MaxLimit = 5, DisableImmediateRepeat = true };
            random.Pool.AddRange(new[] { a, b });
            random.Initialize();
            List<InfiniteLevelModule> chosen = new List<InfiniteLevelModule>();
            while (!random.Finished)
            {
                chosen.Add(random.Choose());
            }
            Assert.InRange(chosen.Count, 3, 5);
            Assert.All(chosen.Skip(1).Zip(chosen), pair => Assert.NotSame(pair.First, pair.Second));

            // A single part yields its module once and is then finished.
            InfiniteLevelSingleModulePart single = new InfiniteLevelSingleModulePart { Module = b };
            Assert.Same(b, single.Choose());
            Assert.True(single.Finished);

            Play();
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => InfiniteLevelGenerator.InfiniteInstance));
            // currentPartIndex is private, so it is read by reflection.
            System.Reflection.FieldInfo part = typeof(InfiniteLevelGenerator).GetField("currentPartIndex", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            List<int> parts = new List<int> { 0 };
            // Up to 1500 frames, recording each change of part until five entries exist. After
            // part 2 the generator returns to part 1, not to 0.
            for (int i = 0; i < 1500 && parts.Count < 5; i++)
            {
                Game.Do("frames 1");
                int index = (int)part.GetValue(InfiniteLevelGenerator.InfiniteInstance);
                if (index != parts.Last())
                {
                    parts.Add(index);
                }
            }
            Assert.Equal(new[] { 0, 1, 2, 1, 2 }, parts);
        }

        [Fact]
        public void ZonesFlagWhatIsInThemAndZonesBehindAreSwitchedOff()
        {
            Drive();
            LevelZoneRegisty registry = Car.Registry;
            Game.Do("frames 2");
            // At the start the car is in its Near, Far, Camera and Bounds zones, but not in its
            // own Front zone.
            Assert.True(registry.InZone(LevelZone.ZoneType.Near) && registry.InZone(LevelZone.ZoneType.Far) && registry.InZone(LevelZone.ZoneType.Camera));
            Assert.True(registry.InZone(LevelZone.ZoneType.Bounds), "on the road");
            Assert.False(registry.InZone(LevelZone.ZoneType.Front), "its own front zone lies ahead of it");
            // At x -25 the car is out of Bounds; it is then put back on the road.
            Car.transform.position = new Vector3(-25f, 0.5f, 10f);
            Game.Do("frames 1");
            Assert.False(registry.InZone(LevelZone.ZoneType.Bounds), "off the road");
            Car.transform.position = new Vector3(0f, 0.5f, 10f);

            InfiniteLevelGenerator road = InfiniteLevelGenerator.InfiniteInstance;
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => road.PlayerModuleIndex >= 3, 900));
            Game.Do("frames 2");
            // With the player at list position 4 and DespawnZonesBehind 1, the zones of the first
            // 3 modules are switched off, while those of every module from the player on stay
            // enabled.
            int player = road.SpawnedModules.FindIndex(m => m.Index == road.PlayerModuleIndex);
            Assert.All(road.SpawnedModules.Take(player - road.DespawnZonesBehind), m => Assert.All(m.GetComponentsInChildren<LevelZone>(), z => Assert.False(z.enabled)));
            Assert.All(road.SpawnedModules.Skip(player), m => Assert.All(m.GetComponentsInChildren<LevelZone>(), z => Assert.True(z.enabled)));

            Game.Do("axis forward 0");
            // The spring is scaled by the car's mass and gravity is off. The car is turned to −x
            // and sent off the side at 25 m/s; a SpringJoint must appear, pull it back into Bounds
            // and be removed again.
            BoundsSpring spring = Car.gameObject.AddComponent<BoundsSpring>();
            spring.SpringForce = 100f * Car.Rigidbody.mass;
            spring.DamperForce = 20f * Car.Rigidbody.mass;
            Car.Rigidbody.useGravity = false;
            Car.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
            Car.Rigidbody.velocity = Car.transform.forward * 25f;
            Assert.True(Game.RunUntil(() => Car.GetComponent<SpringJoint>(), 600), "off the side");
            Assert.True(Game.RunUntil(() => registry.InZone(LevelZone.ZoneType.Bounds) && !Car.GetComponent<SpringJoint>(), 300), "pulled back in and let go");
        }

        [Fact]
        public void TheDeadPedestrianViewFocusesOnTheDeadOrMovesOn()
        {
            Drive();
            CrossingCamera camera = CrossingCamera.Instance;
            // With no dead pedestrian, asking for DeadPedestrian picks another position in the
            // CarDead group.
            camera.ChangePosition("DeadPedestrian");
            Assert.Equal(CameraPosition.CameraPositionGroup.CarDead, camera.Position.Group);
            Assert.NotEqual("DeadPedestrian", camera.Position.Name);

            // The nearest pedestrian that is not the player's is killed, so the view has a dead
            // pedestrian to focus on.
            Crossing.Levels.Pedestrians.Pedestrian victim = Object.FindObjectsOfType<Crossing.Levels.Pedestrians.Pedestrian>()
                .Where(p => !(p is Crossing.Levels.Pedestrians.PlayerPedestrian)).OrderBy(p => Vector3.Distance(p.transform.position, Car.transform.position)).First();
            victim.Die();
            Assert.True(victim.Dead);
            camera.ChangePosition("DeadPedestrian");
            Assert.Equal("DeadPedestrian", camera.Position.Name);
            // Now the DeadPedestrian position is used, with the victim's head as its focus.
            Assert.Same(victim.Head, camera.Position.DesiredFocus);
            Game.Do("frames 30");
            // After 30 frames the desired position is the car's position plus its rotation applied
            // to RelativeOffset.
            Assert.Equal(Car.transform.position + Car.transform.rotation * camera.Position.RelativeOffset, camera.Position.DesiredPosition);
        }

        [Fact]
        public void PlaceholdersSpawnByChanceAndNeverWithoutAPrefab()
        {
            Drive();
            InfiniteLevelModule module = InfiniteLevelGenerator.InfiniteInstance.SpawnedModules[1];
            // A prop whose name is not in the pool leaves its placeholder disabled and logs the
            // missing name.
            Crossing.Levels.Props.Prop stray = Object.Instantiate(Host.Scenes.ConePrefab, module.transform);
            stray.Name = "Nowhere";
            Crossing.Levels.Generators.Placeholders.PropPlaceholder missing = new Crossing.Levels.Generators.Placeholders.PropPlaceholder(stray, module);
            Assert.False(missing.Enabled);
            Assert.Contains(Game.Log, l => l.Contains("Can't find prop with name Nowhere in pool."));

            stray.Name = Host.Scenes.ConePrefabName;
            // With the cone's name restored, one placeholder has SpawnChance −1 and one keeps the
            // default.
            Crossing.Levels.Generators.Placeholders.PropPlaceholder never = new Crossing.Levels.Generators.Placeholders.PropPlaceholder(stray, module) { SpawnChance = -1f };
            Crossing.Levels.Generators.Placeholders.PropPlaceholder always = new Crossing.Levels.Generators.Placeholders.PropPlaceholder(stray, module);
            int before = InfiniteLevelGenerator.InfiniteInstance.PlaceholderParent.childCount;
            // Of the three spawns only the default one adds a child to PlaceholderParent, and
            // Despawn takes it away again.
            missing.Spawn();
            never.Spawn();
            always.Spawn();
            Game.Do("frames 1");
            Assert.Equal(before + 1, InfiniteLevelGenerator.InfiniteInstance.PlaceholderParent.childCount);
            always.Despawn();
            Game.Do("frames 1");
            Assert.Equal(before, InfiniteLevelGenerator.InfiniteInstance.PlaceholderParent.childCount);
        }
    }
}
