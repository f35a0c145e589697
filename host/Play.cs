// Play's part of the scenes: goal steps (prefabs for the pool, placeholders in the road's modules)
// and goals, pickups and props down the City street, the hats' powers, the HUD's goal list and
// settings, and time.
using System;
using System.Collections.Generic;
using System.Linq;
using Crossing.Interface;
using Crossing.Interface.Navigation;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Goals;
using Crossing.Levels.Pedestrians;
using Crossing.Levels.Powerups;
using Crossing.Levels.Props;
using Crossing.Levels.Scores;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Abilities;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Utility.Pools;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// AddPrefabsPlay fills this list. AddGoalPlaceholders, Goal and AddToMainPlay all read it,
        /// so it must be filled before a level or the main scene is built.
        /// </summary>
        public static List<GoalStep> GoalPrefabs = new List<GoalStep>();
        public static GameObject GoalItemPrefab;
        /// <summary>
        /// The order matters: pickups reach these hats by index. 0 is Flame, 1 Spring, 2 Wrench, 3
        /// Halo, 4 Confetti and 5 Friend.
        /// </summary>
        public static List<Attachment> PowerHats = new List<Attachment>();

        private static int CarMask
        {
            // This is computed on each read, from the layer named "Car".
            get { return LayerMask.GetMask("Car"); }
        }

        static partial void AddPrefabsPlay()
        {
            // These three powers go onto hats already in Hats, found by name. First throws if no
            // hat has that name.
            Power<BurpHat>("Party Hat", 2f, b => b.Lines = new[] { "Burp!", "Party on!" });
            Power<Nitro>("Nitro Helmet", 5f, n =>
            {
                n.Impulse = 10f;
                n.Force = 10f;
                n.Duration = 1f;
            });
            Power<Shockwave>("Shockwave Crown", 8f, s =>
            {
                s.ForceRadius = 12f;
                s.ForceMultiplier = 1000f;
                s.Lines = new[] { "Out of my way!" };
            });

            // Clearing first keeps the indexes above starting at 0 if the prefabs are built again.
            PowerHats.Clear();
            PowerHats.Add(PowerHat<Fire>("Flame Hat", 3f, f =>
            {
                // Shots leave from the hat's own transform, with a barrel length of 3.
                f.Barrel = f.transform;
                f.BarrelLength = 3f;
                // The projectile is a prefab under the inactive prefab root, so the copy here gets
                // no messages.
                f.Projectile = Make.Prefab("Projectile", typeof(Rigidbody), typeof(SphereCollider));
                f.Projectile.GetComponent<SphereCollider>().radius = 0.2f;
                Make.Add<Projectile>(f.Projectile, p =>
                {
                    p.StartingVelocity = 10f;
                    p.ExplosionRadius = 4f;
                    p.ExplosionForce = 500f;
                    p.ExplosionDamage = 10f;
                });
            }));
            PowerHats.Add(PowerHat<Bouncy>("Spring Hat", 3f, b =>
            {
                // The hat pushes up with 8000, then after a 1 s delay it pushes down with 2000.
                b.Force = new Vector3(0f, 8000f, 0f);
                b.Lines = new[] { "Boing!" };
                b.DownforceDelay = 1f;
                b.Downforce = new Vector3(0f, -2000f, 0f);
            }));
            PowerHats.Add(PowerHat<FullRepair>("Wrench Hat", 20f, r => r.Lines = new[] { "Good as new!" }));
            PowerHats.Add(PowerHat<PassiveRepair>("Halo", 1f, r =>
            {
                r.RepairOverTime = 5f;
                r.RepairPercentOverTime = 0.1f;
            }));
            PowerHats.Add(PowerHat<ParticleHat>("Confetti Hat", 3f, h =>
            {
                h.Prefabs = new[] { Make.Prefab("Confetti") };
                h.DestroyTime = 2f;
            }));
            PowerHats.Add(FriendHat());

            // The order of this list sets where each placeholder goes in AddGoalPlaceholders.
            GoalPrefabs.Clear();
            GoalPrefabs.Add(Step<PassGoalStep>("Checkpoint", "Drive through the checkpoint", new Vector3(12f, 4f, 2f), p => p.Payload = Make.Object("Gate", p.transform).transform));
            GoalPrefabs.Add(Step<ParkGoalStep>("Parking", "Park in the bay", new Vector3(6f, 4f, 8f), p =>
            {
                p.ParkDuration = 1f;
                p.SpeedLimit = 3f;
                p.ParkingLine = "Parking...";
                p.Payload = Make.Object("Sign", p.transform, new Vector3(4f, 0f, 0f)).transform;
                p.Coins = 5;
            }));
            GoalPrefabs.Add(Step<PowerupPickupGoalStep>("Pizza", "Grab the pizza", new Vector3(1f, 1f, 1f), p =>
            {
                // The step's own 1×1×1 trigger is turned off, so only the Pizza pickup, the
                // payload, is left to touch.
                p.GetComponent<Collider>().enabled = false;
                p.Payload = Pickup<Food>("Pizza", p.transform, Vector3.up, f =>
                {
                    f.Score = 50;
                    f.ScoreText = "Pizza!";
                }).transform;
            }));

            GoalPrefabs.Add(Step<IntroGoalStep>("Hitchhiker", "Stop for the hitchhiker", new Vector3(6f, 4f, 8f), i =>
            {
                i.ParkTime = 1f;
                i.Payload = Person<Pedestrian>("Hitchhiker", i.transform, new Vector3(4f, 0f, 0f), null).transform;
            }));
            GoalPrefabs.Add(Step<PedestrianPickupGoalStep>("Passenger", "Pick up the passenger", new Vector3(6f, 4f, 8f), p =>
            {
                p.ParkDuration = 1f;
                p.SpeedLimit = 3f;
                p.ParkingLine = "Hop in!";
                p.Payload = Make.Object("Stop", p.transform, new Vector3(4f, 0f, 0f)).transform;
                Person<Pedestrian>("Passenger", p.Payload, Vector3.zero, null);
            }));
            GoalPrefabs.Add(Step<PedestrianDropoffGoalStep>("Drop-off", "Drop the passenger off", new Vector3(6f, 4f, 8f), d =>
            {
                d.ParkDuration = 1f;
                d.SpeedLimit = 3f;
                d.ParkingLine = "Out you get!";
                d.DropOffAtGoalPosition = true;
                d.GameOverOnFailed = true;
                d.GameOverMessage = "You lost your fare";
                d.Payload = Make.Object("Curb", d.transform, new Vector3(4f, 0f, 0f)).transform;
            }));
            GoalPrefabs.Add(Step<PedestrianGoalStep>("Pest", "Run over the pest", new Vector3(1f, 1f, 1f), p =>
            {
                // As with the pizza, the step's own box is disabled. The payload holds the pest.
                p.GetComponent<Collider>().enabled = false;
                p.SlomoChance = 0f;
                p.Payload = Make.Object("Pests", p.transform).transform;
                Person<Pedestrian>("Pest", p.Payload, Vector3.zero, null);
            }));
            GameObject item = Make.Ui("GoalItem", Make.PrefabRoot, typeof(GoalItem));
            // Fill makes an element for each empty UI field of GoalItem. The result stays under
            // the inactive root as a prefab.
            Make.Fill(item.GetComponent<GoalItem>());
            GoalItemPrefab = item;
        }

        /// <summary>The road's module prefabs get a placeholder for each goal step, spread across the road.</summary>
        private static void AddGoalPlaceholders(Transform level)
        {
            // Passing true includes inactive modules. BuildLevel adds the road before play, so the
            // modules already exist here.
            foreach (InfiniteLevelModule module in level.GetComponentsInChildren<InfiniteLevelModule>(true))
            {
                for (int i = 0; i < GoalPrefabs.Count; i++)
                {
                    // Placeholder i goes to (-4 + 4i, 0, 10 + 8i). With the seven steps this runs
                    // from (-4, 0, 10) for Checkpoint to (20, 0, 58) for Pest.
                    GameObject go = Make.Object(GoalPrefabs[i].Name, module.transform, new Vector3(-4f + 4f * i, 0f, 10f + 8f * i), typeof(GoalPlaceholder));
                    GoalPlaceholder placeholder = go.GetComponent<GoalPlaceholder>();
                    // The placeholder's name is the step's Name, so it matches its prefab by that
                    // string.
                    placeholder.Name = GoalPrefabs[i].Name;
                    module.GoalPlaceholders.Add(placeholder);
                }
            }
        }

        /// <summary>Gives a hat of Prefabs.cs its power: an Ability on a "Power" child.</summary>
        private static void Power<T>(string hat, float cooldown, Action<T> set) where T : Ability
        {
            Attachment attachment = Hats.First(h => h.Name == hat);
            // The power is a new child named "Power" under the hat found above.
            T power = Make.Object("Power", attachment.transform, typeof(T)).GetComponent<T>();
            power.Cooldown = cooldown;
            set(power);
        }

        /// <summary>A hat not sold in the store (worn only when a level puts it on), with its power.</summary>
        private static Attachment PowerHat<T>(string name, float cooldown, Action<T> set) where T : Ability
        {
            Attachment hat = Hat(name, null, 0, typeof(T));
            // The search looks under the hat, including inactive children, for the T component
            // whose type was passed to Hat.
            T power = hat.GetComponentInChildren<T>(true);
            power.Cooldown = cooldown;
            set(power);
            return hat;
        }

        /// <summary>A hat with a pedestrian jointed on top, who drops off with it.</summary>
        private static FriendHat FriendHat()
        {
            GameObject go = Make.Prefab("Friend Hat", typeof(Rigidbody), typeof(BoxCollider), typeof(FixedJoint));
            // The hat is a 5 kg body, a 0.5 unit cube. Its joint breaks at a force of 20000.
            go.GetComponent<Rigidbody>().mass = 5f;
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            go.GetComponent<FixedJoint>().breakForce = 20000f;
            Pedestrian friend = Person<Pedestrian>("Friend", go.transform, Vector3.up * 0.3f, null);
            // The person must have a child named "Hips". Find returns null otherwise, and reading
            // gameObject then throws. This second joint ties the hips to the hat's body.
            FixedJoint hold = friend.transform.Find("Hips").gameObject.AddComponent<FixedJoint>();
            hold.connectedBody = go.GetComponent<Rigidbody>();
            return Make.Add<FriendHat>(go, h =>
            {
                h.Slot = AttachmentSlot.Hat;
                h.Name = "Friend Hat";
                h.Pedestrian = friend.transform;
                h.PedestrianJoint = hold;
            });
        }

        /// <summary>A pickup: a trigger sphere with its Powerup.</summary>
        public static T Pickup<T>(string name, Transform parent, Vector3 position, Action<T> set = null) where T : Powerup
        {
            GameObject go = Make.Object(name, parent, position, typeof(SphereCollider));
            SphereCollider sphere = go.GetComponent<SphereCollider>();
            sphere.isTrigger = true;
            sphere.radius = 1.5f;
            // The defaults come first and set runs last, so its values win. The pizza's Score of
            // 50 replaces the default of 10.
            return Make.Add<T>(go, p =>
            {
                p.Name = name;
                p.ScoreText = name;
                p.Score = 10;
                p.EffectOffset = Vector3.up;
                set?.Invoke(p);
            });
        }

        /// <summary>A breakable prop: a body held to the world by a joint, scoring hits and its break.</summary>
        public static T Prop<T>(string name, Transform parent, Vector3 position, Vector3 size, float breakForce, int hitScore, int breakScore, Action<T> set = null) where T : Prop
        {
            GameObject go = Make.Object(name, parent, position, typeof(Rigidbody), typeof(BoxCollider), typeof(FixedJoint));
            // Each prop weighs 100 kg. The FixedJoint holds it until the break force is passed.
            go.GetComponent<Rigidbody>().mass = 100f;
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.size = size;
            // The box is raised 0.05 above the ground. A 1-unit bin gets its centre at 0.55 and
            // spans 0.05 to 1.05.
            box.center = new Vector3(0f, size.y / 2f + 0.05f, 0f);
            go.GetComponent<FixedJoint>().breakForce = breakForce;
            Make.Add<ScoreEventActor>(go, a =>
            {
                a.Name = name;
                a.HitScore = hitScore;
                a.HitScoreText = name + " hit";
                a.BreakScore = breakScore;
                a.BreakScoreText = name + " smashed";
                a.ChaosScore = 0.1f;
                a.ChaosBreakScore = 0.4f;
                a.WantedBreakScore = 0.2f;
                a.MinHitScoreVelocity = 2f;
                // Only cars count for scoring and hits.
                a.ScoreLayers = CarMask;
            });
            return Make.Add<T>(go, p =>
            {
                p.Name = name;
                p.HitLayers = CarMask;
                p.DisappearTime = 5f;
                set?.Invoke(p);
            });
        }

        /// <summary>A goal step prefab: a trigger box with its step's title and description.</summary>
        private static T Step<T>(string name, string description, Vector3 size, Action<T> set) where T : GoalStep
        {
            GameObject go = Make.Prefab(name, typeof(BoxCollider));
            BoxCollider box = go.GetComponent<BoxCollider>();
            box.isTrigger = true;
            box.size = size;
            // The centre is half the height up, so the box stands on the prefab's origin.
            box.center = new Vector3(0f, size.y / 2f, 0f);
            return Make.Add<T>(go, s =>
            {
                s.Name = name;
                s.Description = description;
                s.TitleLine = name;
                s.TitleOffset = Vector3.up * 3f;
                // set runs after the defaults, so a step can change its own title or other fields.
                set?.Invoke(s);
            });
        }

        static partial void AddToMainPlay(GameMenu menu)
        {
            PoolManager pools = UnityEngine.Object.FindObjectOfType<PoolManager>();
            // The pool gets whatever GoalPrefabs holds at this moment. It is empty if
            // AddPrefabsPlay has not run.
            pools.GoalPrefabs.AddRange(GoalPrefabs);

            Canvas canvas = menu.GetComponentInParent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            // The canvas renders through the game camera's UICamera in screen space camera mode.
            canvas.worldCamera = UnityEngine.Object.FindObjectOfType<Crossing.Cameras.CrossingCamera>().UICamera;

            GameScreen game = menu.GetComponentInChildren<GameScreen>(true);
            game.GoalItemPrefab = GoalItemPrefab;
            game.ChaosMeterColor = Color.yellow;
            game.ChaosMeterActiveColor = Color.red;
            game.WrongWayTolerance = 1f;
            game.WrongWayOffset = 200f;
            game.WrongWayParent.anchoredPosition = new Vector2(0f, 200f);
            game.ScoreAddOffset = 1.5f;
            game.CoinAddOffset = 1.5f;
            GoalArrow arrow = Make.Ui("GoalArrow", game.transform, typeof(Image)).AddComponent<GoalArrow>();
            arrow.OriginDistance = 10f;
            // A null array becomes an empty one first. Append keeps any arrows already there and
            // puts the goal arrow last.
            game.NavigationArrows = (game.NavigationArrows ?? new NavigationArrow[0]).Append(arrow).ToArray();
            game.StarInactiveColor = Color.gray;
            game.StarActiveColor = Color.yellow;
            // The star scales to 1.5 and back, over two ping-pong iterations.
            game.StarActiveTween = new cydarel.Tweening.GoTweenSetup { Property = cydarel.Tweening.GoTweenSetup.TweenProperty.LocalScale, Value = Vector3.one * 1.5f, Iterations = 2, LoopType = GoLoopType.PingPong };
            for (int i = 0; i < 2; i++)
            {
                // Two star images go under StarsParent.
                Make.Ui("Star", game.StarsParent, typeof(Image));
            }
        }

        static partial void AddToLevelPlay(Transform level, LevelInfo info)
        {
            // Any scene other than "City" takes the stunt branches below.
            bool city = info.SceneName == "City";
            AddGoalPlaceholders(level);
            GameObject play = Make.Object("Play", level);
            Make.Add<LevelStats>(play);
            Make.Add<LevelSpecificScore>(play, s => s.ScoreName = city ? "Goals" : "Stunts");
            if (city)
            {
                Make.Add<InfiniteScore>(play);
            }
            else
            {
                Make.Add<StuntZeroScore>(play);
            }
            // Each category has separate limits per module and for active goals. Main allows 2 and
            // Stunt allows 1.
            Make.Add<LevelGoals>(play, g =>
            {
                g.MaxGoalsSpawnedPerModule[GoalCategory.Main] = 2;
                g.MaxGoalsSpawnedPerModule[GoalCategory.Stunt] = 1;
                g.MaxActiveGoals[GoalCategory.Main] = 2;
                g.MaxActiveGoals[GoalCategory.Stunt] = 1;
            });
            Make.Add<Dispatcher>(play, d => d.IntroTexts.Add(new DispatcherText { Text = "Dispatch here. Pick up where you can.", Duration = 3f }));
            if (city)
            {
                // The arguments after the category are score, coins and repair. The step names
                // that follow must match GoalPrefabs names.
                Goal(play.transform, "Checkpoint run", GoalCategory.Main, 500, 20, 50f, "Checkpoint", "Parking");
                Goal(play.transform, "Pizza delivery", GoalCategory.Main, 300, 10, 0f, "Pizza", "Parking");
                // This is set after Goal has set ShowInList to true, so it hides the odd-jobs goal
                // from the list.
                Goal(play.transform, "Odd jobs", GoalCategory.Stunt, 100, 5, 0f, "Hitchhiker", "Passenger", "Drop-off", "Pest").ShowInList = false;
                BuildStreet(play.transform);
            }
            else
            {
                Goal(play.transform, "Stunt gates", GoalCategory.Stunt, 200, 5, 0f, "Checkpoint");
                // Index 4 is the Confetti Hat and index 5 the Friend Hat, placed at z 80 and 115.
                Pickup<HatPickup>("Confetti Hat Box", play.transform, new Vector3(0f, 0.5f, 80f), h => h.Attachments.Add(PowerHats[4]));
                Pickup<HatPickup>("Friend Hat Box", play.transform, new Vector3(0f, 0.5f, 115f), h => h.Attachments.Add(PowerHats[5]));
            }
        }

        private static Goal Goal(Transform parent, string name, GoalCategory category, int score, int coins, float repair, params string[] steps)
        {
            return Make.Add<Goal>(Make.Object(name, parent), g =>
            {
                g.Name = name;
                g.Category = category;
                g.MaxNumberOfCompletions = 3;
                g.ActiveOnStart = true;
                g.ShowInList = true;
                g.MinWantedStars = -1;
                g.MaxWantedStars = 5;
                g.Score = score;
                g.ScoreText = name;
                g.Coins = coins;
                g.Repair = repair;
                // Each step name is turned into the prefab with that Name, in the order given. A
                // name missing from GoalPrefabs makes First throw.
                g.Steps.AddRange(steps.Select(s => GoalPrefabs.First(p => p.Name == s)));
            });
        }

        /// <summary>City's street ahead of the spawn: pickups on the line, props beside it, a slow-motion gate.</summary>
        private static void BuildStreet(Transform level)
        {
            Transform street = Make.Object("Street", level).transform;
            Pickup<Coin>("Coin", street, new Vector3(0f, 0.5f, 15f), c => c.Coins = 5);
            Pickup<Coin>("Coin", street, new Vector3(0f, 0.5f, 22f), c => c.Coins = 5);
            Pickup<Fuel>("Fuel", street, new Vector3(0f, 0.5f, 40f), f => f.Amount = 50f);
            Pickup<HatPickup>("Nitro Hat Box", street, new Vector3(0f, 0.5f, 55f), h => h.Attachments.Add(Hats[1]));
            Pickup<Food>("Food", street, new Vector3(0f, 0.5f, 70f), f => f.Score = 20);
            Pickup<Repair>("Repair", street, new Vector3(0f, 0.5f, 85f), r => r.Repair = 50f);
            Pickup<Collectable>("Golden Cone", street, new Vector3(0f, 0.5f, 100f), c =>
            {
                c.CollectableIdentifier = "city-golden-cone";
                c.Score = 100;
                c.Coins = 25;
            });
            // These hat boxes go under the level argument rather than Street. They are spaced 40
            // units apart, from z 175 to 295.
            Pickup<HatPickup>("Flame Hat Box", level, new Vector3(0f, 0.5f, 175f), h => h.Attachments.Add(PowerHats[0]));
            Pickup<HatPickup>("Spring Hat Box", level, new Vector3(0f, 0.5f, 215f), h => h.Attachments.Add(PowerHats[1]));
            Pickup<HatPickup>("Wrench Hat Box", level, new Vector3(0f, 0.5f, 255f), h => h.Attachments.Add(PowerHats[2]));
            Pickup<HatPickup>("Halo Box", level, new Vector3(0f, 0.5f, 295f), h => h.Attachments.Add(PowerHats[3]));
            // The ATM's joint breaks at 60000. A hit scores 20 and a break scores 100, and it
            // holds 10 coins.
            Prop<ATM>("ATM", street, new Vector3(0f, 0f, 130f), new Vector3(1.5f, 2f, 1f), 60000f, 20, 100, a => a.Coins = 10);
            Prop<Prop>("Bin", street, new Vector3(-8f, 0f, 20f), Vector3.one, 60000f, 10, 25);

            GameObject lights = Make.Object("Traffic Light", street, new Vector3(7f, 0f, 30f), typeof(Rigidbody), typeof(BoxCollider), typeof(ConfigurableJoint));
            lights.GetComponent<BoxCollider>().size = new Vector3(0.5f, 4f, 0.5f);
            // The box is 4 high, centred at 2.05, so it spans 0.05 to 4.05 like the props.
            lights.GetComponent<BoxCollider>().center = new Vector3(0f, 2.05f, 0f);
            lights.GetComponent<ConfigurableJoint>().breakForce = 5000f;
            Make.Add<TrafficLight>(lights, t =>
            {
                // The lamps are stacked down the pole: red at 3.5, yellow at 3 and green at 2.5.
                t.RedLight = Lamp("Red", lights.transform, Vector3.up * 3.5f);
                t.YellowLight = Lamp("Yellow", lights.transform, Vector3.up * 3f);
                t.GreenLight = Lamp("Green", lights.transform, Vector3.up * 2.5f);
                t.RedColor = Color.red;
                t.YellowColor = Color.yellow;
                t.GreenColor = Color.green;
                t.Delay = 0.5f;
                t.RedDuration = 3f;
                t.YellowDownDuration = 1f;
                t.GreenDuration = 3f;
                t.YellowUpDuration = 1f;
            });
            Make.Add<BlinkingLight>(Lamp("Roadworks Lamp", street, new Vector3(-7f, 1f, 30f)).gameObject, b =>
            {
                b.Interval = 0.5f;
                b.Color = new Color(1f, 0.6f, 0f);
            });

            GameObject litter = Make.Object("Litter", street, new Vector3(-2f, 0f, 115f), typeof(SphereCollider));
            // A trigger sphere of radius 3 detects cars. The paper cube sits 0.2 above its centre.
            litter.GetComponent<SphereCollider>().isTrigger = true;
            litter.GetComponent<SphereCollider>().radius = 3f;
            GameObject paper = Make.Object("Paper", litter.transform, new Vector3(0f, 0.2f, 0f), typeof(Rigidbody), typeof(BoxCollider));
            paper.GetComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
            Make.Add<Litter>(litter, l =>
            {
                l.TriggerLayers = CarMask;
                l.Force = 50f;
            });

            GameObject wall = Make.Object("Exploding Wall", street, new Vector3(15f, 0f, 50f));
            Make.Add<ExplodingWall>(wall, w =>
            {
                w.Undamaged = Make.Object("Undamaged", wall.transform, typeof(BoxCollider));
                w.Damaged = Make.Object("Damaged", wall.transform);
                w.Delay = 1.5f;
                w.ExplosionOffset = Vector3.up;
                w.ExplosionRadius = 6f;
                w.ExplosionForce = 2000f;
                w.ExplosionDamage = 10f;
                // ~0 sets every bit, so the explosion reaches all layers.
                w.ExplosionLayers = ~0;
            });

            GameObject slowmo = Make.Object("Slowmo Gate", street, new Vector3(0f, 0f, 160f), typeof(BoxCollider));
            slowmo.GetComponent<BoxCollider>().isTrigger = true;
            slowmo.GetComponent<BoxCollider>().size = new Vector3(20f, 6f, 2f);
            Make.Add<SlowmoZone>(slowmo, s =>
            {
                s.TriggerLayers = CarMask;
                // Cars crossing the gate get a timescale of 0.2 for 2 s.
                s.Timescale = 0.2f;
                s.Duration = 2f;
            });
        }

        private static MeshRenderer Lamp(string name, Transform parent, Vector3 position)
        {
            GameObject go = Make.Object(name, parent, position, typeof(MeshRenderer));
            MeshRenderer renderer = go.GetComponent<MeshRenderer>();
            // Each lamp gets its own new Material, so changing one lamp's colour leaves the others
            // unchanged.
            renderer.sharedMaterial = new Material(Shader.Find("Standard"));
            return renderer;
        }
    }
}
