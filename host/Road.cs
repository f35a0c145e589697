// The road area: the endless road each level generates (two module kinds with their placeholders,
// the pools and zones), the in-game controls overlay, the zones and registry the player car and
// camera need, and a once-a-second readout of the run for the host's output.
using Crossing.Cameras;
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Generators;
using Crossing.Levels.Generators.Placeholders;
using Crossing.Levels.Powerups;
using Crossing.Levels.Props;
using Crossing.Levels.Traffic;
using Crossing.Levels.Zones;
using Crossing.Utility.Pools;
using FluffyUnderware.Curvy;
using cydarel.Interface;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each name serves as both the prefab's object name and its Name field.
        /// </summary>
        public const string ConePrefabName = "Road Cone";
        public const string FuelPrefabName = "Fuel Can";

        /// <summary>
        /// Module() clones these to make its placeholders, so they must be set before any level
        /// builds its modules.
        /// </summary>
        public static Prop ConePrefab;
        public static Fuel FuelPrefab;

        /// <summary>What modules hold: a cone prop and a fuel can; the player cars get their zones and registry.</summary>
        static partial void AddPrefabsRoad()
        {
            // The 0.5 by 1 by 0.5 cone box is centred at 0.5, so it runs from y 0 to 1 and rests
            // on its origin.
            GameObject cone = Make.Prefab(ConePrefabName, typeof(Rigidbody), typeof(BoxCollider));
            cone.GetComponent<Rigidbody>().mass = 10f;
            cone.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 0.5f);
            cone.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
            ConePrefab = Make.Add<Prop>(cone, p => p.Name = ConePrefabName);

            GameObject fuel = Make.Prefab(FuelPrefabName, typeof(BoxCollider));
            // A trigger collider with no Rigidbody: the can is passed through, not struck. Amount
            // 25 is a quarter of a player car's MaxFuel of 100.
            fuel.GetComponent<BoxCollider>().isTrigger = true;
            fuel.GetComponent<BoxCollider>().size = new Vector3(1f, 1f, 1f);
            FuelPrefab = Make.Add<Fuel>(fuel, f =>
            {
                f.Name = FuelPrefabName;
                f.Amount = 25f;
            });

            // Each player car gets a near sphere of radius 60, a far sphere of 150, and a front
            // box 60 wide, 20 tall and 120 long centred 80 ahead, so it covers z 20 to 140 in
            // front of the car.
            foreach (PlayerCar car in PlayerCars)
            {
                Make.Add<LevelZoneRegisty>(car.gameObject);
                Zone<SphereCollider>(car.transform, LevelZone.ZoneType.Near).radius = 60f;
                Zone<SphereCollider>(car.transform, LevelZone.ZoneType.Far).radius = 150f;
                BoxCollider front = Zone<BoxCollider>(car.transform, LevelZone.ZoneType.Front);
                front.center = new Vector3(0f, 0f, 80f);
                front.size = new Vector3(60f, 20f, 120f);
            }
        }

        /// <summary>A LevelZone and its shape: a disabled collider, which only the zone reads.</summary>
        private static T Zone<T>(Transform parent, LevelZone.ZoneType type) where T : Collider
        {
            // The child is named from the type, for example NearZone; disabling the collider stops
            // it touching anything while its shape stays readable.
            T shape = Make.Object(type + "Zone", parent, typeof(T)).GetComponent<T>();
            shape.enabled = false;
            Make.Add<LevelZone>(shape.gameObject, z => z.Type = type);
            return shape;
        }

        /// <summary>
        /// The loading hint's texts under its parent, the pool's prefabs, GameScreen's ControlsMenu with a
        /// screen per input type, and the camera: its interpolations are the part left after a second (below 1).
        /// </summary>
        static partial void AddToMainRoad(GameMenu menu)
        {
            // Passing true finds the loading screen even when it is inactive; SetParent with false
            // keeps the texts' local layout under the hint parent.
            LoadingScreen loading = menu.GetComponentInChildren<LoadingScreen>(true);
            loading.HintTitleText.transform.SetParent(loading.HintParent.transform, false);
            loading.HintText.transform.SetParent(loading.HintParent.transform, false);

            PoolManager pools = Object.FindObjectOfType<PoolManager>();
            // The cone and fuel prefabs are registered with the scene's PoolManager.
            pools.PropPrefabs.Add(ConePrefab);
            pools.PowerupPrefabs.Add(FuelPrefab);

            GameScreen game = menu.GetComponentInChildren<GameScreen>(true);
            // The new Menu sits under GameScreen and is assigned to its ControlsMenu field; it
            // starts on the Empty screen.
            Menu controls = Make.Add<Menu>(Make.Ui("ControlsMenu", game.transform));
            game.ControlsMenu = controls;
            controls.StartScreen = Screen<EmptyScreen>(controls.transform);
            controls.StartScreen.name = "Empty";
            // The other three screens are named from InputType values; Keyboard gets no controls.
            Screen<EmptyScreen>(controls.transform).name = InputType.Keyboard.ToString();
            Transform touch = Screen<EmptyScreen>(controls.transform).transform;
            touch.name = InputType.Touch.ToString();
            Transform gyro = Screen<EmptyScreen>(controls.transform).transform;
            gyro.name = InputType.Gyro.ToString();
            // Touch and Gyro each get the same four buttons, Gas, Brake, Handbrake and Fire; only
            // Touch gets the steering joystick below.
            foreach (Transform screen in new[] { touch, gyro })
            {
                Control(screen, "Gas", ControlButton.ControlType.Gas);
                Control(screen, "Brake", ControlButton.ControlType.Brake);
                Control(screen, "Handbrake", ControlButton.ControlType.Handbrake);
                Control(screen, "Fire", ControlButton.ControlType.Fire);
            }
            GameObject stick = Make.Ui("Steering", touch, typeof(Image), typeof(HorizontalJoystick));
            ((RectTransform)stick.transform).sizeDelta = new Vector2(400f, 200f);

            // The camera position goes under the active object named Positions, whose absence
            // would make GameObject.Find return null.
            GameObject positions = GameObject.Find("Positions");
            Make.Add<PedestrianCameraPosition>(Make.Object("DeadPedestrian", positions.transform), p =>
            {
                p.Name = "DeadPedestrian";
                p.Group = CameraPosition.CameraPositionGroup.CarDead;
                // Offset 3 right, 3 up and 5 behind; PedestrianMask ~0 covers every layer.
                p.RelativeOffset = new Vector3(3f, 3f, -5f);
                p.LookInterpolation = 0.05f;
                p.MoveInterpolation = 0.05f;
                p.MaxRadius = 30f;
                p.PedestrianMask = ~0;
            });
        }

        /// <summary>
        /// A plain button from Make.Button, then a ControlButton on the same object naming the
        /// input it drives.
        /// </summary>
        private static void Control(Transform screen, string name, ControlButton.ControlType type)
        {
            Make.Add<ControlButton>(Make.Button(name, screen).gameObject, b => b.Control = type);
        }

        /// <summary>The endless road: generator with its parts, module pool, zone cache and a traffic controller for the road splines.</summary>
        static partial void AddToLevelRoad(Transform level, LevelInfo info)
        {
            // Every level gets a zone cache and a traffic controller; only the City scene gets the
            // intro sequence.
            Make.Object("LevelZoneCache", level, typeof(LevelZoneCache));
            Make.Object("TrafficController", level, typeof(TrafficController));
            if (info.SceneName == "City")
            {
                Make.Object("IntroSequence", level, typeof(Animator), typeof(ScriptedSequenceIntro));
            }

            Transform prefabs = Make.Object("ModulePrefabs", level).transform;
            // The holder is made inactive, so the module templates under it stay out of play and
            // are only used as sources.
            prefabs.gameObject.SetActive(false);
            // Straight is 20 wide and 60 long with one cone and a fuel can; Crossroads is 60 wide
            // and 40 long with two cones and no fuel.
            InfiniteLevelModule straight = Module(prefabs, "Straight", 20f, 60f, new[] { new Vector3(4f, 0f, 30f) }, new Vector3(-4f, 0.5f, 45f));
            InfiniteLevelModule crossroads = Module(prefabs, "Crossroads", 60f, 40f, new[] { new Vector3(8f, 0f, 12f), new Vector3(-8f, 0f, 28f) }, null);

            GameObject road = Make.Object("Road", level);
            InfiniteLevelGenerator generator = Make.Add<InfiniteLevelGenerator>(road, g =>
            {
                g.SpawnAhead = 4;
                g.DespawnModulesBehind = 2;
                g.DespawnZonesBehind = 1;
                g.ModuleParent = Make.Object("Modules", road.transform).transform;
                g.TrafficParent = Make.Object("Traffic", road.transform).transform;
                g.PlaceholderParent = Make.Object("Placeholders", road.transform).transform;
                g.PoliceParent = Make.Object("Police", road.transform).transform;
            });
            // Stunt repeats straight, straight, crossroads. Every other scene gets one straight,
            // then a random run drawn from both modules with limits 2 and 4 and no immediate
            // repeat, then one crossroads.
            if (info.SceneName == "Stunt")
            {
                InfiniteLevelSequencePart sequence = new InfiniteLevelSequencePart { Repeat = true };
                sequence.Sequence.AddRange(new[] { straight, straight, crossroads });
                generator.Parts.Add(sequence);
            }
            else
            {
                generator.Parts.Add(new InfiniteLevelSingleModulePart { Module = straight });
                InfiniteLevelRandomSequencePart random = new InfiniteLevelRandomSequencePart { MinLimit = 2, MaxLimit = 4, DisableImmediateRepeat = true, RepeatAnchor = true };
                random.Pool.AddRange(new[] { straight, crossroads });
                generator.Parts.Add(random);
                generator.Parts.Add(new InfiniteLevelSingleModulePart { Module = crossroads });
            }
            // The module pool and the RoadLog readout sit on the same Road object as the
            // generator.
            Make.Add<InfiniteModulePoolManager>(road);
            road.AddComponent<RoadLog>();
        }

        /// <summary>
        /// A module prefab along +Z: ground, the zone that tells the player entered, a bounds zone, a road
        /// spline (progress and respawn), the end marker, and placeholders made from edit-time cones and fuel.
        /// </summary>
        private static InfiniteLevelModule Module(Transform parent, string name, float width, float length, Vector3[] cones, Vector3? fuel)
        {
            GameObject go = Make.Object(name, parent);
            InfiniteLevelModule module = go.AddComponent<InfiniteLevelModule>();
            // The ground is shifted forward by half the length (30 for Straight, 20 for
            // Crossroads) to lie between the origin and the End marker at z equal to length.
            Ground(go.transform, Vector3.zero, new Vector3(width, 1f, length)).transform.localPosition += new Vector3(0f, 0f, length / 2f);
            module.EndMarker = Make.Object("End", go.transform, new Vector3(0f, 0f, length)).transform;

            // The module zone is disabled like the LevelZone shapes; it is 20 tall from y -5 to 15
            // and length plus 1 long, so Straight's spans z -0.5 to 60.5, overlapping each
            // neighbour by half a unit.
            BoxCollider box = Make.Object("ModuleZone", go.transform, typeof(BoxCollider)).GetComponent<BoxCollider>();
            box.enabled = false;
            box.center = new Vector3(0f, 5f, length / 2f);
            box.size = new Vector3(width, 20f, length + 1f);
            box.gameObject.AddComponent<ModuleZone>();
            // Bounds share that centre but are 20 wider (10 each side), 40 tall (y -15 to 25) and
            // exactly length long.
            BoxCollider bounds = Zone<BoxCollider>(go.transform, LevelZone.ZoneType.Bounds);
            bounds.center = box.center;
            bounds.size = new Vector3(width + 20f, 40f, length);

            GameObject spline = Make.Object("RoadSpline", go.transform, typeof(CurvySpline), typeof(TrafficSpline));
            spline.GetComponent<CurvySpline>().Interpolation = CurvyInterpolation.Linear;
            // i runs 0 to 4, giving five control points a quarter apart; Straight's sit at z 0,
            // 15, 30, 45 and 60.
            for (int i = 0; i <= 4; i++)
            {
                Make.Object("CP" + i, spline.transform, new Vector3(0f, 0f, length * i / 4f), typeof(CurvySplineSegment));
            }
            module.ProgressSpline = spline.GetComponent<CurvySpline>();

            foreach (Vector3 p in cones)
            {
                // Each cone exists only for building its placeholder: DestroyImmediate removes it
                // at once, not at frame end as Destroy would, so the module keeps no cone child
                // and only the placeholder remains.
                Prop cone = Object.Instantiate(ConePrefab, go.transform);
                cone.transform.localPosition = p;
                module.PropPlaceholders.Add(new PropPlaceholder(cone, module));
                Object.DestroyImmediate(cone.gameObject);
            }
            // Fuel is optional; Crossroads passes null and gets no powerup placeholder.
            if (fuel.HasValue)
            {
                Fuel can = Object.Instantiate(FuelPrefab, go.transform);
                can.transform.localPosition = fuel.Value;
                module.PowerupPlaceholders.Add(new PowerupPlaceholder(can, module));
                Object.DestroyImmediate(can.gameObject);
            }
            return module;
        }
    }

    /// <summary>The host's readout of a run: once a second in the Level state, where the car, road and camera are.</summary>
    public class RoadLog : MonoBehaviour
    {
        /// <summary>
        /// Time.time at which the next line may be written; starting at 0, the first eligible frame
        /// logs at once.
        /// </summary>
        private float next;

        private void Update()
        {
            PlayerCar car = PlayerCar.Instance;
            InfiniteLevelGenerator road = InfiniteLevelGenerator.InfiniteInstance;
            // Nothing is written without a player car or generator, outside the Level state, or
            // before the second has passed.
            if (!car || !road || StateManager.Instance.State != State.Level || Time.time < next)
            {
                return;
            }
            // The next line is due one second later, so at most one line per second.
            next = Time.time + 1f;
            CrossingCamera camera = CrossingCamera.Instance;
            // Invariant culture keeps "." as the decimal point; the spawned range is the Index of
            // the first and last entries of SpawnedModules, and the camera part shows its current
            // position's Name or "-".
            Debug.Log(string.Format(System.Globalization.CultureInfo.InvariantCulture,
                "road: car ({0:0.0}, {1:0.0}, {2:0.0}) {3:0} km/h{4} fuel {5:0.0} | module {6} {7} progress {8:0.00} | spawned {9}..{10} | camera {11} ({12:0.0}, {13:0.0}, {14:0.0})",
                car.transform.position.x, car.transform.position.y, car.transform.position.z, car.CarController.speed,
                car.CarController.reversing ? " reversing" : string.Empty, car.Fuel, road.PlayerModuleIndex,
                road.PlayerModule ? road.PlayerModule.name : "-", road.PlayerProgress, road.SpawnedModules[0].Index,
                road.SpawnedModules[road.SpawnedModules.Count - 1].Index, camera.Position ? camera.Position.Name : "-",
                camera.transform.position.x, camera.transform.position.y, camera.transform.position.z));
        }
    }
}
