/*
 * End-to-end play tests that boot the game with Game.Start, script it through Game.Do commands
 * (clicks, axes, pointer presses and time steps) and poll it with Game.RunUntil. They then assert
 * on the running level's singletons: goals and their steps, score, chaos and coins, street pickups
 * and props, hat powers, time scale and camera groups. Most tests begin with Enter, which ends on
 * a controllable car after the intro, and then move the car with DriveTo, Place or Hop. DriveTo
 * leaves the throttle held and Place releases it, so a test that drives and then places gets a car
 * standing still. The tests keep no fields of their own; all state they read lives in the game's
 * singletons.
 */
using System.Collections.Generic;
using System.Linq;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Interface.Navigation;
using Crossing.Levels;
using Crossing.Levels.Dialogs;
using Crossing.Levels.Generators;
using Crossing.Levels.Generators.Placeholders;
using Crossing.Levels.Goals;
using Crossing.Levels.Interface;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Powerups;
using Crossing.Levels.Props;
using Crossing.Levels.Scores;
using Crossing.Levels.Setup;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Abilities;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Services;
using UnityEngine;
using Xunit;

namespace Crossing.Tests
{
    public class PlayTests
    {
        /// <summary>Boots, wears (and first buys) the hat if one is named, plays City from the menus and goes forward.</summary>
        private static PlayerCar Enter(string hat = null)
        {
            // Waits for the main screen and for the "hat_party" item to be in the local inventory,
            // so the store has loaded before any purchase is made.
            Game.Start();
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen && LocalStore.Inventory.Contains("hat_party")));
            if (hat != null)
            {
                Attachment worn = PartRepository.Instance.CarAttachments.Find(a => a.Name == hat);
                ServiceManager.Instance.StoreService.PurchaseItem(worn.StoreItem);
                // The hat is equipped only after its item id shows up in the inventory, so the
                // configured hat is one the player owns.
                Assert.True(Game.RunUntil(() => LocalStore.Inventory.Contains(worn.StoreItemId)));
                LevelConfigurator.Instance.Attachments[AttachmentSlot.Hat] = worn;
            }
            // RoadTests.Play shows one PlayButton click leading to the levels screen and the next
            // one playing the level; here both clicks are sent back to back.
            Game.Do("click PlayButton", "click PlayButton");
            Assert.True(Game.RunUntil(() => LevelMenu.Instance && LevelMenu.Instance.CurrentScreen is LevelIntroScreen && PlayerCar.Instance));
            // Forward is pressed only after 2.1 s, because RoadTests shows a forward input in the
            // first frames of the intro does not start the run.
            Game.Do("seconds 2.1", "click ForwardButton");
            Assert.True(Game.RunUntil(() => StateManager.Instance.State == State.Level && PlayerCar.Instance.Controllable));
            return PlayerCar.Instance;
        }

        /// <summary>
        /// Holds full throttle and leaves it held on return, so the car keeps accelerating until a
        /// later Place sets the axis back to 0.
        /// </summary>
        private static void DriveTo(float z)
        {
            Game.Do("axis forward 1");
            Assert.True(Game.RunUntil(() => PlayerCar.Instance.transform.position.z > z));
        }

        /// <summary>Puts the car at rest at a point, as if it had stopped there.</summary>
        private static void Place(PlayerCar car, Vector3 at)
        {
            // The throttle is released first; otherwise an axis left held by DriveTo would push
            // the car straight off the point.
            Game.Do("axis forward 0");
            // Only x and z come from the target and the height is fixed at 0.05, so a target's own
            // y, such as a module origin's, is ignored.
            car.transform.position = new Vector3(at.x, 0.05f, at.z);
            car.Rigidbody.velocity = Vector3.zero;
        }

        /// <summary>
        /// Looks the component up by path under the Level's Play/Street. It returns null once the
        /// child is gone, and tests use that to tell that a pickup was collected or destroyed.
        /// </summary>
        private static T Street<T>(string name) where T : Component
        {
            Transform t = Object.FindObjectOfType<Level>().transform.Find("Play/Street/" + name);
            return t ? t.GetComponent<T>() : null;
        }

        /// <summary>
        /// Creates a named GameObject under parent. Under an inactive parent it stays inactive in
        /// the hierarchy until that parent is activated.
        /// </summary>
        private static GameObject Child(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(parent);
            return go;
        }

        /// <summary>
        /// Reads the text of a UI Text that the host program finds by object name.
        /// </summary>
        private static string Text(string name)
        {
            return Crossing.Host.Program.Find<UnityEngine.UI.Text>(name).text;
        }

        [Fact]
        public void GoalStepsSpawnIntoModulesTheHudListsThemAndACheckpointCompletes()
        {
            Enter();
            Goal run = LevelGoals.Instance.Goals.First(g => g.Name == "Checkpoint run");
            // Steps are spawned into road modules when the level starts; the checkpoint goes into
            // the module with index 0.
            Assert.Contains(LevelGoals.Instance.SpawnedGoalSteps, s => s.Name == "Checkpoint" && s.Module && s.ModuleIndex == 0);
            Assert.Contains(LevelGoals.Instance.SpawnedGoalSteps, s => s.Name == "Pizza" && s.Goal.Name == "Pizza delivery");
            // The HUD needs some frames to build its goal items. Titles are sorted so the check
            // does not depend on the order they were created in.
            Game.Do("frames 60");
            Assert.Equal(new[] { "Checkpoint run", "Pizza delivery" }, Object.FindObjectsOfType<GoalItem>().Select(i => i.Title.text).OrderBy(t => t));
            Assert.Equal(new Vector3(-4f, 0f, 10f), Object.FindObjectOfType<GoalArrow>().Target);

            // Driving past z 15 takes the car through the checkpoint at z 10 that the arrow was
            // pointing to.
            DriveTo(15f);
            GoalStep checkpoint = run.CurrentSpawnedSteps.First(s => s.ModuleIndex == 0);
            Assert.True(checkpoint.Completed);
            // Finishing the first step moves StepIndex from 0 to 1 and adds one level-specific
            // point.
            Assert.Equal(1, run.StepIndex);
            Assert.Equal(1, LevelSpecificScore.Instance.Score);
            // The score text updates a frame or two after the score itself.
            Game.Do("frames 2");
            Assert.Equal("1", Text("LevelSpecificScoreText"));
            // The next step does not exist at once; it appears in a module spawned later, so the
            // test polls for it.
            Assert.True(Game.RunUntil(() => run.CurrentSpawnedSteps.Any(s => s.Name == "Parking")), "the next step spawns into a new module");
        }

        [Fact]
        public void ParkingNeedsAStayAtRestAndTheCompletedGoalPaysScoreCoinsAndRepair()
        {
            PlayerCar car = Enter();
            Goal run = LevelGoals.Instance.Goals.First(g => g.Name == "Checkpoint run");
            DriveTo(15f);
            Assert.True(Game.RunUntil(() => run.CurrentSpawnedSteps.Any(s => s.Name == "Parking")));
            ParkGoalStep park = (ParkGoalStep)run.CurrentSpawnedSteps.First(s => s.Name == "Parking");
            // Damage is added before parking so that the goal's repair can be seen afterwards.
            car.AddDamage(30f);
            int coins = LevelScore.Instance.Coins;

            Place(car, park.transform.position);
            // At rest on the spot the step is still open after 0.9 s and done after 1.2 s, so the
            // required stay lies between the two.
            Game.Do("seconds 0.9");
            Assert.False(park.Completed);
            Game.Do("seconds 0.3");
            Assert.True(park.Completed);
            Assert.Equal(1, run.Completions);
            // Finishing the last step counts one completion and sets StepIndex back to 0, so the
            // goal can run again.
            Assert.Equal(0, run.StepIndex);
            // Coins rise by 5 + 20 = 25 over the value read before parking.
            Assert.Equal(coins + 5 + 20, LevelScore.Instance.Coins);
            Assert.Contains(LevelScore.Instance.Events, e => e.Text == "Checkpoint run" && e.Score == 500);
            Assert.True(car.Damage < 1f, "repaired by the goal");
        }

        [Theory]
        [InlineData("passed module")]
        [InlineData("timer")]
        [InlineData("wanted stars")]
        [InlineData("fragile")]
        public void AGoalFailsOnceByEachRuleAndResets(string rule)
        {
            PlayerCar car = Enter();
            Goal pizza = LevelGoals.Instance.Goals.First(g => g.Name == "Pizza delivery");
            int fails = 0;
            // Only fails of the pizza goal are counted, so another goal failing cannot change the
            // count.
            LevelGoals.Instance.OnGoalFail.AddListener(g => fails += g == pizza ? 1 : 0);
            // The steps open before the rule fires are kept, so the test can check that each one
            // is reported as failed.
            List<GoalStep> open = pizza.CurrentSpawnedSteps.ToList(), failed = new List<GoalStep>();
            LevelGoals.Instance.OnGoalStepFail.AddListener(failed.Add);
            switch (rule)
            {
                // Driving to z 130 carries the car past the module that holds the pizza step.
                case "passed module": DriveTo(130f); break;
                // The timer is switched on with 0.5 s left and the game then runs a full second.
                case "timer": pizza.Timer = true; pizza.TimeLeft = 0.5f; Game.Do("seconds 1"); break;
                case "wanted stars":
                    // With a minimum of 0 nothing fails after two frames. Raising it to 1 does
                    // fail, so the failure comes from the raised minimum and not from frames
                    // passing.
                    pizza.MinWantedStars = 0;
                    Game.Do("frames 2");
                    Assert.Equal(0, fails);
                    pizza.MinWantedStars = 1;
                    Game.Do("frames 2");
                    break;
                case "fragile":
                    // Every open step is made fragile with a hit limit of 5. A damage of 5 leaves
                    // the goal running, and a further 6 fails it.
                    pizza.CurrentSpawnedSteps.ForEach(s => { s.Fragile = true; s.FragileHitLimit = 5f; });
                    car.AddDamage(5f);
                    Assert.Equal(0, fails);
                    car.AddDamage(6f);
                    Game.Do("frames 2");
                    break;
            }
            // One fail in total, even with several steps open, and the goal returns to its first
            // step. The Intersect count checks that every step open at the start was among those
            // reported.
            Assert.Equal(1, fails);
            Assert.Equal(1, pizza.Fails);
            Assert.Equal(0, pizza.StepIndex);
            Assert.Equal(open.Count, open.Intersect(failed).Count());
        }

        [Fact]
        public void DrivingDownTheStreetCollectsEachPickupOnceAndBreaksTheAtm()
        {
            PlayerCar car = Enter();
            DriveTo(140f);
            // The pickups along the street add up to 45 coins: 5 + 5 + 25 + 10.
            Assert.Equal(5 + 5 + 25 + 10, LevelScore.Instance.Coins);
            // The Nitro Helmet comes from a street powerup and replaces the hat; the next check
            // shows no Powerup is left under Street.
            Assert.Equal("Nitro Helmet", car.Attachments[AttachmentSlot.Hat].name);
            Assert.Contains("city-golden-cone", LevelStats.Instance.CollectablesFound);
            Assert.Empty(Object.FindObjectOfType<Level>().transform.Find("Play/Street").GetComponentsInChildren<Powerup>());
            ScoreEventActor atm = Street<ScoreEventActor>("ATM");
            Assert.True(atm.Broken);
            // The ATM is the only broken prop, and its smash event credits the player as the
            // assist.
            Assert.Single(LevelStats.Instance.PropsBroken);
            Assert.Contains(LevelScore.Instance.Events, e => e.Text == "ATM smashed" && e.Score == 100 && e.AssistText == "Player");
        }

        [Fact]
        public void AFoundCollectableStaysFoundForThatLevelAfterARetryAndAWreckCollectsNothing()
        {
            PlayerCar car = Enter();
            Collectable cone = Street<Collectable>("Golden Cone");
            // Placing the car on the cone collects it; the 5 frames give the pickup time to
            // register.
            Place(car, cone.transform.position);
            // RestartButton opens the pause screen (see the pause test) and RetryButton reloads
            // the level. A new PlayerCar instance shows that the retry has finished.
            Game.Do("frames 5", "click RestartButton", "frames 30", "click RetryButton");
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is IntroWaitScreen && PlayerCar.Instance && PlayerCar.Instance != car));
            Game.Do("frames 2");
            // After the retry the found cone is no longer placed, while the coin is placed again.
            Assert.Null(Street<Collectable>("Golden Cone"));
            Assert.NotNull(Street<Coin>("Coin"));
            // Nothing is stored in the collectables list of the "stunt" level.
            Assert.Null(LocalStore.GetLevel<List<string>>("stunt", "collectables", null));

            Game.Do("seconds 2.1", "click ForwardButton");
            Assert.True(Game.RunUntil(() => StateManager.Instance.State == State.Level));
            car = PlayerCar.Instance;
            // An exploding car is set on a coin. It must not collect it, so the coin stays and the
            // coin count stays 0.
            car.Exploding = true;
            Place(car, Street<Coin>("Coin").transform.position);
            Game.Do("frames 10");
            Assert.NotNull(Street<Coin>("Coin"));
            Assert.Equal(0, LevelScore.Instance.Coins);
        }

        [Fact]
        public void TheAtmPaysPerHitTillBrokenTheLightCyclesTillBrokenAndTheWallExplodesAfterTheStart()
        {
            PlayerCar car = Enter();
            ExplodingWall wall = Street<ExplodingWall>("Exploding Wall");
            // At the start the wall shows only its undamaged model.
            Assert.True(wall.Undamaged.activeSelf && !wall.Damaged.activeSelf);
            ATM atm = Street<ATM>("ATM");
            // Four runs into the ATM at 5, 5, 25 and 5 m/s.
            foreach (float speed in new[] { 5f, 5f, 25f, 5f })
            {
                int coins = LevelScore.Instance.Coins;
                // Before each hit, the ATM counts as broken when its Joint is gone. A hit on an
                // unbroken ATM pays 10 coins; any hit after the Joint is gone pays nothing.
                bool broken = !atm.GetComponent<Joint>();
                // The car is set 4 m behind the ATM, turned to face +z and launched into it at the
                // given speed.
                Place(car, atm.transform.position + Vector3.back * 4f);
                car.transform.rotation = Quaternion.identity;
                car.Rigidbody.velocity = Vector3.forward * speed;
                Game.Do("frames 40");
                Assert.Equal(broken ? coins : coins + 10, LevelScore.Instance.Coins);
            }
            // By the end of the four hits the wall has switched to its damaged model.
            Assert.True(wall.Damaged.activeSelf && !wall.Undamaged.activeSelf);

            TrafficLight light = Street<TrafficLight>("Traffic Light");
            List<string> phases = new List<string>();
            // Samples the lamps every 0.25 s, 40 times over 10 s, and records a string such as
            // "RY" each time the lit set changes.
            for (int i = 0; i < 40; i++)
            {
                string lamps = (light.RedLight.enabled ? "R" : "") + (light.YellowLight.enabled ? "Y" : "") + (light.GreenLight.enabled ? "G" : "");
                if (phases.LastOrDefault() != lamps)
                {
                    phases.Add(lamps);
                }
                Game.Do("seconds 0.25");
            }
            Assert.True(phases.Count >= 5);
            // Red, red+yellow, green, yellow must appear three times in a row, in that order.
            Assert.Contains(string.Join(",", phases), "R,RY,G,Y,R,RY,G,Y,R,RY,G,Y");
            // A velocity change of 2000 knocks the light over. Within 6 s it stops working and
            // every lamp is off.
            light.GetComponent<Rigidbody>().AddForce(Vector3.right * 2000f, ForceMode.VelocityChange);
            Game.Do("seconds 6");
            Assert.False(light.Working);
            Assert.False(light.RedLight.enabled || light.YellowLight.enabled || light.GreenLight.enabled);
        }

        [Fact]
        public void RoadEventsEnableAtMostOneEvent()
        {
            Enter();
            // The module is built inactive so that none of its components wakes before its events
            // and placeholders exist.
            GameObject go = new GameObject("Module");
            go.SetActive(false);
            InfiniteLevelModule module = go.AddComponent<InfiniteLevelModule>();
            RoadEvents events = Child("Events", go.transform).AddComponent<RoadEvents>();
            events.Events = new[] { Child("A", events.transform).AddComponent<RoadEvent>(), Child("B", events.transform).AddComponent<RoadEvent>() };
            foreach (Transform parent in new[] { events.Events[0].transform, events.Events[1].transform })
            {
                // Each event gets a pooled prop as its child, and that prop is registered as one
                // of the module's placeholders.
                Prop cone = Object.Instantiate(Crossing.Utility.Pools.PoolManager.Instance.PropPrefabs[0], parent);
                module.PropPlaceholders.Add(new PropPlaceholder(cone, module));
            }
            events.ChanceToSpawn = 1f;
            go.SetActive(true);
            // With two events and a chance of 1, each of the ten spawns enables exactly one
            // placeholder, never both.
            for (int i = 0; i < 10; i++)
            {
                module.OnSpawn.Invoke(module);
                Assert.Equal(1, module.Placeholders.Count(p => p.Enabled));
            }
            // With a chance of 0 no placeholder is enabled, and a null entry in Events must not
            // stop the spawn.
            events.ChanceToSpawn = 0f;
            events.Events = new[] { null, events.Events[0], events.Events[1] };
            module.OnSpawn.Invoke(module);
            Assert.DoesNotContain(module.Placeholders, p => p.Enabled);
        }

        [Fact]
        public void PickupsScoreIntoAChainThatClosesAfterTheIdleTimeAndTheHudShowsIt()
        {
            PlayerCar car = Enter();
            // Driving to z 23 picks up two coins, and Place then stops the car.
            DriveTo(23f);
            Place(car, car.transform.position);
            // Each coin adds 10 to the open chain. TempScore holds at least those 20 while Score
            // stays 0 until the chain closes.
            Assert.Equal(2, LevelScore.Instance.Events.Count(e => e.Text == "Coin" && e.Score == 10));
            Assert.True(LevelScore.Instance.TempScore >= 20);
            Assert.Equal(0, LevelScore.Instance.Score);
            Assert.Contains(Object.FindObjectsOfType<ScoreEffect>(), e => e.GetComponentInChildren<UnityEngine.UI.Text>().text == "+10");
            // Once the chain's idle time has passed it banks: TempScore goes back to 0 and Score
            // equals the sum of every event's score plus its assist.
            Assert.True(Game.RunUntil(() => LevelScore.Instance.Score > 0));
            Assert.Equal(0, LevelScore.Instance.TempScore);
            Assert.Equal(LevelScore.Instance.Events.Sum(e => e.Score + e.AssistScore), LevelScore.Instance.Score);
            Game.Do("seconds 2");
            Assert.Equal(LevelScore.Instance.Score.ToString(), Text("ScoreText"));
            // The currency text shows 500 plus the level's coins.
            Assert.Equal((500 + LevelScore.Instance.Coins).ToString(), Text("CurrencyText"));
            // The chaos fill's x scale follows InterpolatedChaos to three decimals.
            Assert.Equal(LevelScore.Instance.InterpolatedChaos, Crossing.Host.Program.Find<RectTransform>("ChaosFill").localScale.x, 3);

            // Once every popup has faded, a new one must start at full alpha.
            Assert.True(Game.RunUntil(() => Object.FindObjectsOfType<ScoreEffect>().Length == 0, 200));
            EffectInterface.Instance.Score(car.transform.position, "+1");
            Assert.Equal(1f, Object.FindObjectOfType<ScoreEffect>().GetComponent<CanvasRenderer>().GetColor().a);
        }

        [Fact]
        public void HitsScoreWithTheAssistOnlyInTheLevelAndChaosFillsRunsOutAndCools()
        {
            PlayerCar car = Enter();
            LevelScore score = LevelScore.Instance;
            // Each hit by the car carries an assist of 5.
            car.GetComponent<ScoreEventActor>().AssistScore = 5;
            Prop bin = Street<Prop>("Bin");
            // The car is set 4 m behind the bin and sent forward at 5 m/s to hit it.
            Place(car, bin.transform.position + Vector3.back * 4f);
            car.Rigidbody.velocity = Vector3.forward * 5f;
            Game.Do("frames 30");
            Assert.Contains(score.Events, e => e.Text == "Bin hit" && e.Score == 10 && e.AssistScore == 5 && e.AssistText == "Player");
            Assert.True(bin.GetComponent<ScoreEventActor>().Important, "what was hit passes the chain on");
            // The bin hit raises chaos to 0.1.
            Assert.Equal(0.1f, score.Chaos, 2);

            int temp = score.TempScore;
            // A negative temp event is ignored and leaves TempScore as it was.
            score.AddTemp(new ScoreEvent(Vector3.zero, -5, "minus"));
            Assert.Equal(temp, score.TempScore);
            // Adding 1 switches chaos active. After a further 0.5 and one second, chaos sits
            // between 0.88 and 0.92.
            score.AddChaos(1f);
            Assert.True(score.ChaosActive);
            score.AddChaos(0.5f);
            Game.Do("seconds 1");
            Assert.InRange(score.Chaos, 0.88f, 0.92f);
            Assert.True(Game.RunUntil(() => !score.ChaosActive, 700));
            // After the active phase, an added 0.5 holds unchanged for 1.5 s and then starts to
            // cool.
            score.AddChaos(0.5f);
            Game.Do("seconds 1.5");
            Assert.Equal(0.5f, score.Chaos, 3);
            Game.Do("seconds 1");
            Assert.True(score.Chaos < 0.5f);
            // Coins never go below 0.
            score.AddCoin(-100000);
            Assert.Equal(0, score.Coins);
            // While the game is paused (RestartButton), temp score is still added.
            Game.Do("click RestartButton", "frames 30");
            temp = score.TempScore;
            score.AddTemp(new ScoreEvent(Vector3.zero, 7, "paused"));
            Assert.Equal(temp + 7, score.TempScore);
            // After game over, plain AddTemp calls are dropped and only the forced one counts, so
            // TempScore ends at temp + 7 + 1.
            GameMenu.Instance.GameOver("Test");
            score.AddTemp(new ScoreEvent(Vector3.zero, 7, "over"));
            score.AddTemp(new ScoreEvent(Vector3.zero, 1, "forced"), true);
            Assert.Equal(temp + 8, score.TempScore);
        }

        [Fact]
        public void FireTriggersTheWornHatsPowerOnceItsCooldownHasRun()
        {
            // Enter buys the Nitro Helmet first, then wears it.
            PlayerCar car = Enter("Nitro Helmet");
            Game.Do("seconds 1");
            Nitro nitro = (Nitro)car.Attachments[AttachmentSlot.Hat].Ability;
            Assert.True(Crossing.Host.Program.Find<RectTransform>("HatParent").gameObject.activeSelf);
            Place(car, car.transform.position);
            // Firing from rest activates the nitro and pushes the car past 9 m/s along z.
            Game.Do("axis fire 1", "frames 4");
            Assert.True(nitro.Activated);
            Assert.True(car.Rigidbody.velocity.z > 9f);
            // A second press one second later falls inside the cooldown. Timer lies between 3.5
            // and 4.5, and the log still holds a single activation.
            Game.Do("axis fire 0", "seconds 1", "axis fire 1", "frames 4", "axis fire 0");
            Assert.InRange(nitro.Timer, 3.5f, 4.5f);
            Assert.Single(Game.Log, l => l.Contains("ea=activate"));
            Game.Do("frames 30");
            // Partway through the cooldown the hat's cooldown image is between 0.15 and 0.35 full.
            Assert.InRange(Crossing.Host.Program.Find<UnityEngine.UI.Image>("HatCooldown").fillAmount, 0.15f, 0.35f);
            // After 4 more seconds the cooldown has run, and the third press counts as the second
            // activation.
            Game.Do("seconds 4", "axis fire 1", "frames 4", "axis fire 0");
            Assert.Equal(2, Game.Log.Count(l => l.Contains("ea=activate")));
        }

        [Fact]
        public void TheShockwavePushesWhatIsNearButNotTheCarAndAKnockedOffHatLosesItsPower()
        {
            PlayerCar car = Enter("Shockwave Crown");
            Game.Do("seconds 1");
            Rigidbody paper = Object.FindObjectOfType<Litter>().GetComponentInChildren<Rigidbody>();
            // The car is set at (3, 0, 110) and its velocity is zeroed again after 5 frames, so
            // its own motion cannot pass the check.
            Place(car, new Vector3(3f, 0f, 110f));
            Game.Do("frames 5");
            car.Rigidbody.velocity = Vector3.zero;
            Game.Do("axis fire 1", "frames 4", "axis fire 0");
            // The shockwave pushes the litter's rigidbody past 1 m/s but leaves the car below 1
            // m/s.
            Assert.True(paper.velocity.magnitude > 1f);
            Assert.True(car.Rigidbody.velocity.magnitude < 1f);

            // The 9 s wait means an ability left on cooldown cannot be why the last press does
            // nothing.
            Game.Do("seconds 9");
            Attachment hat = car.Attachments[AttachmentSlot.Hat];
            // An upward velocity change of 100 knocks the hat off. Its Joint and Ability then
            // compare false as Unity objects, and firing no longer activates anything.
            hat.Rigidbody.AddForce(Vector3.up * 100f, ForceMode.VelocityChange);
            Game.Do("frames 2");
            Assert.False(hat.Joint);
            Assert.False(hat.Ability);
            Game.Do("axis fire 1", "frames 4", "axis fire 0");
            Assert.Single(Game.Log, l => l.Contains("ea=activate"));
        }

        /// <summary>Swaps the car's hat for one of the hats the store does not sell.</summary>
        private static Attachment Wear(PlayerCar car, string hat)
        {
            // The current hat is detached first, so the hat slot holds the new hat after 0.5 s.
            car.DetachAttachment(AttachmentSlot.Hat);
            car.CreateAttachment(AttachmentSlot.Hat, Crossing.Host.Scenes.PowerHats.Find(h => h.Name == hat));
            Game.Do("seconds 0.5");
            return car.Attachments[AttachmentSlot.Hat];
        }

        [Theory]
        [InlineData("Flame Hat")]
        [InlineData("Spring Hat")]
        [InlineData("Wrench Hat")]
        [InlineData("Halo")]
        [InlineData("Confetti Hat")]
        public void FireTriggersEachPowerOnceAndItHasItsEffect(string name)
        {
            PlayerCar car = Enter();
            Attachment hat = Wear(car, name);
            Place(car, car.transform.position);
            // Damage of 50 is added so the Wrench Hat's repair and the Halo's heal can be
            // measured.
            car.AddDamage(50f);
            Game.Do("frames 5", "axis fire 1", "frames 3", "axis fire 0");
            // One fire press gives exactly one activation.
            Assert.Single(Game.Log, l => l.Contains("ea=activate"));
            // The spawned effect is looked up as Projectile under the effects factory, and
            // otherwise as Power/Confetti under the hat.
            Transform spawned = Object.FindObjectOfType<EffectsFactory>().transform.Find("Projectile") ?? hat.transform.Find("Power/Confetti");
            switch (name)
            {
                case "Flame Hat":
                    // The flame shot lands more than 2 m behind the car and is gone within 90.
                    Assert.True(spawned.position.z < car.transform.position.z - 2f, "shot backwards");
                    Assert.True(Game.RunUntil(() => !spawned, 90), "explodes on the ground before its 5 s");
                    break;
                case "Spring Hat": Assert.True(car.Rigidbody.velocity.y > 5f); break;
                // The Wrench Hat repairs all 50 damage.
                case "Wrench Hat": Assert.Equal(0f, car.Damage); break;
                case "Halo":
                    Game.Do("seconds 1");
                    // One second after firing, the Halo leaves damage between 38 and 46, down from
                    // 50.
                    Assert.InRange(car.Damage, 38f, 46f);
                    break;
                case "Confetti Hat":
                    // The confetti is still there after 1.5 s and gone by 2.1 s.
                    Assert.NotNull(spawned);
                    Game.Do("seconds 1.5");
                    Assert.True(spawned);
                    Game.Do("seconds 0.6");
                    Assert.False(spawned);
                    break;
            }
        }

        [Fact]
        public void AKnockedOffFriendHatDropsItsPedestrian()
        {
            PlayerCar car = Enter();
            FriendHat hat = (FriendHat)Wear(car, "Friend Hat");
            // While worn, the hat parents the pedestrian.
            Assert.Same(hat.transform, hat.Pedestrian.parent);
            hat.Rigidbody.AddForce(Vector3.up * 100f, ForceMode.VelocityChange);
            Game.Do("frames 2");
            // Once the hat is knocked off, both joints are gone and the pedestrian is moved up to
            // the hat's own parent.
            Assert.False(hat.Joint);
            Assert.False(hat.PedestrianJoint);
            Assert.Same(hat.transform.parent, hat.Pedestrian.parent);
        }

        /// <summary>Hops the car a module on at a time until the goal's next step of that kind spawns.</summary>
        private static T NextStep<T>(Goal goal) where T : GoalStep
        {
            // If five hops do not bring such a step, First throws and the test fails.
            Hop(() => goal.CurrentSpawnedSteps.Any(s => s is T && !s.Completed));
            return (T)goal.CurrentSpawnedSteps.First(s => s is T && !s.Completed);
        }

        private static void Hop(System.Func<bool> until)
        {
            InfiniteLevelGenerator road = InfiniteLevelGenerator.InfiniteInstance;
            // At most five hops. Each sets the car at the start of the module after the player's
            // current one and waits 30 frames for spawning; Hop asserts nothing itself.
            for (int i = 0; i < 5 && !until(); i++)
            {
                Place(PlayerCar.Instance, road.SpawnedModules.Find(m => m.Index == road.PlayerModuleIndex + 1).transform.position);
                Game.Do("frames 30");
            }
        }

        [Fact]
        public void PedestrianStepsCompleteByTheirRules()
        {
            PlayerCar car = Enter();
            ((ParkGoalStep)Crossing.Host.Scenes.GoalPrefabs.First(s => s.Name == "Passenger")).DialogOnStartParking = new ScriptedDialog
            {
                Lines = { new ScriptedDialog.ScriptedDialogLine { Actor = "Passenger", Line = "Over here!", Duration = 1f, Delay = 5f } }
            };
            Goal jobs = LevelGoals.Instance.Goals.First(g => g.Name == "Odd jobs");
            IntroGoalStep intro = NextStep<IntroGoalStep>(jobs);
            Place(car, intro.transform.position);
            // Still open after 0.5 s and done after 1.1 s, so the intro's park time lies between
            // the two.
            Game.Do("seconds 0.5");
            Assert.False(intro.Completed);
            Game.Do("seconds 0.6");
            Assert.True(intro.Completed, "parked for its ParkTime");

            PedestrianPickupGoalStep pickup = NextStep<PedestrianPickupGoalStep>(jobs);
            Pedestrian passenger = pickup.Payload.GetComponentInChildren<Pedestrian>();
            // Parking at the pickup starts a scripted dialog for both the passenger and the player
            // pedestrian; setting the car 20 m back ends it.
            Place(car, pickup.transform.position);
            Game.Do("frames 5");
            Assert.True(passenger.InScriptedDialog && PlayerPedestrian.Instance.InScriptedDialog);
            Place(car, pickup.transform.position + Vector3.back * 20f);
            Game.Do("frames 5");
            Assert.False(passenger.InScriptedDialog || PlayerPedestrian.Instance.InScriptedDialog, "driving off stops the dialog");
            Place(car, pickup.transform.position);
            // Back at rest for 1.2 s, the pickup completes and the passenger rides in this car.
            Game.Do("seconds 1.2");
            Assert.True(pickup.Completed);
            Assert.Same(car, passenger.CurrentCar);
            Assert.Contains(passenger, car.Passangers);

            PedestrianDropoffGoalStep dropoff = NextStep<PedestrianDropoffGoalStep>(jobs);
            Place(car, dropoff.transform.position);
            // The dropoff is open after 0.9 s and done after 1.4 s, and it takes the passenger out
            // of the car.
            Game.Do("seconds 0.9");
            Assert.False(dropoff.Completed);
            Game.Do("seconds 0.5");
            Assert.True(dropoff.Completed);
            Assert.DoesNotContain(passenger, car.Passangers);
            Assert.Null(passenger.CurrentCar);

            PedestrianGoalStep pest = NextStep<PedestrianGoalStep>(jobs);
            // From 20 m away the step stays open; it completes when its pedestrian dies.
            Place(car, pest.transform.position + Vector3.back * 20f);
            Game.Do("frames 5");
            Assert.False(pest.Completed);
            pest.Payload.GetComponentInChildren<Pedestrian>().Die();
            Game.Do("frames 2");
            Assert.True(pest.Completed);
            // The four steps together make one completion of the goal.
            Assert.Equal(1, jobs.Completions);
        }

        [Fact]
        public void ADropoffReachedWithOnlyTheDriverAboardFailsAndEndsTheRun()
        {
            PlayerCar car = Enter();
            Goal jobs = LevelGoals.Instance.Goals.First(g => g.Name == "Odd jobs");
            // StepIndex 2 starts the goal at the dropoff without a pickup first.
            jobs.StepIndex = 2;
            // Only one pedestrian is aboard, which the test name says is the driver.
            Assert.Single(car.Passangers);
            List<GoalStep> failed = new List<GoalStep>();
            LevelGoals.Instance.OnGoalStepFail.AddListener(failed.Add);
            Hop(() => failed.Any(s => s is PedestrianDropoffGoalStep));
            Assert.Single(failed, s => s is PedestrianDropoffGoalStep);
            // The failed dropoff ends the run.
            Assert.IsType<GameOverScreen>(GameMenu.Instance.CurrentScreen);
        }

        [Fact]
        public void TheSlowmoGateEasesTimeDownAndBackAndMovesTheCamera()
        {
            PlayerCar car = Enter();
            // Set at z 150 moving at 20 m/s along z, the car reaches the slowmo gate.
            Place(car, new Vector3(0f, 0f, 150f));
            car.Rigidbody.velocity = Vector3.forward * 20f;
            // The first frame that is slowed is still above 0.5, so the time scale eases down
            // rather than dropping at once.
            Assert.True(Game.RunUntil(() => Time.timeScale < 1f));
            Assert.True(Time.timeScale > 0.5f, "eases in");
            Assert.Equal(CameraPosition.CameraPositionGroup.CarSlomo, CrossingCamera.Instance.Position.Group);
            Game.Do("frames 60");
            // After 60 frames the time scale is held between 0.19 and 0.25.
            Assert.InRange(Time.timeScale, 0.19f, 0.25f);
            // Unscaled time is used because scaled time runs slow here. The return to full speed
            // takes between 1 and 2.5 s.
            float start = Time.unscaledTime;
            Assert.True(Game.RunUntil(() => Time.timeScale > 0.99f));
            Assert.InRange(Time.unscaledTime - start, 1f, 2.5f);
            Assert.Equal(CameraPosition.CameraPositionGroup.CarIngame, CrossingCamera.Instance.Position.Group);
        }

        [Fact]
        public void PauseHoldsTimeUntilResumeAndMenuReturnsToTheMainScreen()
        {
            Enter();
            // RestartButton brings up the PauseScreen, with the time scale near 0.05.
            Game.Do("click RestartButton", "frames 60");
            Assert.IsType<PauseScreen>(GameMenu.Instance.CurrentScreen);
            Assert.InRange(Time.timeScale, 0.049f, 0.06f);
            Assert.Equal(CameraPosition.CameraPositionGroup.CarPaused, CrossingCamera.Instance.Position.Group);
            // Calling Set and Resume(null) on the TimeManager during the pause leaves the time
            // scale near 0.05 after 30 frames.
            TimeManager.Instance.Set(0.5f, 1f);
            TimeManager.Instance.Resume(null);
            Game.Do("frames 30");
            Assert.InRange(Time.timeScale, 0.049f, 0.06f);
            Game.Do("click ResumeButton", "frames 60");
            Assert.IsType<GameScreen>(GameMenu.Instance.CurrentScreen);
            Assert.True(Time.timeScale > 0.99f);
            // From the pause, MenuButton unloads the level back to the Menu scene and the car is
            // gone.
            Game.Do("click RestartButton", "frames 30", "click MenuButton");
            Assert.True(Game.RunUntil(() => GameMenu.Instance.CurrentScreen is MainScreen && LevelParent.Instance.LoadedLevel.Info.Instance.SceneName == "Menu"));
            Assert.Null(PlayerCar.Instance);
        }
    }
}
