// The prefabs Unity would hold: built once under the inactive prefab root and cloned by the game's
// own Instantiate calls. Art is blank.
using System;
using System.Collections.Generic;
using Crossing.Effects;
using Crossing.Levels.Traffic;
using Crossing.Levels.Traffic.Attachments;
using Crossing.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>Player cars by display name, with the store item of those that are sold.</summary>
        private static readonly string[,] CarTable =
        {
            { "Hatchback", "" },
            { "Taxi", "car_taxi" },
            { "Muscle Car", "car_muscle" }
        };

        /// <summary>
        /// Filled by BuildPrefabs with one car per CarTable row, in table order, so PlayerCars[i]
        /// matches CarTable row i; the list is static and lives across calls.
        /// </summary>
        public static List<PlayerCar> PlayerCars = new List<PlayerCar>();
        /// <summary>
        /// Filled by BuildPrefabs in store order; each entry's StoreItem carries its price.
        /// </summary>
        public static List<Attachment> Hats = new List<Attachment>();
        /// <summary>
        /// These three are set only by BuildEffectPrefabs, which BuildPrefabs calls after the cars
        /// and hats.
        /// </summary>
        public static ScoreEffect ScoreEffectPrefab;
        public static DialogEffect DialogEffectPrefab;
        public static GoalTextEffect GoalTextEffectPrefab;

        /// <summary>
        /// Cars and hats are built before the area hooks run, because AddPrefabsRoad walks
        /// PlayerCars to give each car its zones and registry; an empty PlayerCars there would
        /// leave the cars without them.
        /// </summary>
        private static void BuildPrefabs()
        {
            // Cleared first so a second call replaces the cars instead of appending a duplicate
            // set.
            PlayerCars.Clear();
            // GetLength(0) is the row count, three here, so one car per row.
            for (int i = 0; i < CarTable.GetLength(0); i++)
            {
                PlayerCars.Add(Car<PlayerCar>(CarTable[i, 0], Make.PrefabRoot, Vector3.zero, c =>
                {
                    // The set callback runs after Car has applied its own defaults, so these
                    // values win; the tank starts full (Fuel equals MaxFuel, 100). Menu cars from
                    // BuildMenuCars never set Controllable.
                    c.MaxFuel = 100f;
                    c.Fuel = 100f;
                    c.FuelConsumption = 1f;
                    c.IdleDespawnTime = 15f;
                    c.GasInterpolation = 5f;
                    c.BrakeInterpolation = 5f;
                    c.SteeringInterpolation = 5f;
                    c.BlockDistance = 5f;
                    c.Controllable = true;
                }));
            }
            Hats.Clear();
            // Every hat passes a null ability, so none gets a Power child; prices 0, 100 and 300
            // become each StoreItem's VirtualCurrencyPrice.
            Hats.Add(Hat("Party Hat", "hat_party", 0, null));
            Hats.Add(Hat("Nitro Helmet", "hat_nitro", 100, null));
            Hats.Add(Hat("Shockwave Crown", "hat_shockwave", 300, null));
            BuildEffectPrefabs();
            AddPrefabsRoad();
            AddPrefabsWorld();
            AddPrefabsPlay();
            AddPrefabsEndOfRun();
        }

        /// <summary>What each area adds to the prefabs.</summary>
        static partial void AddPrefabsRoad();

        static partial void AddPrefabsWorld();

        static partial void AddPrefabsPlay();

        static partial void AddPrefabsEndOfRun();

        /// <summary>A car body: a box with a Rigidbody, the RCC controller and a hat position.</summary>
        public static T Car<T>(string name, Transform parent, Vector3 position, Action<T> set) where T : Car
        {
            // The body has a Rigidbody and BoxCollider from the start; the layer must exist in the
            // layer table or NameToLayer gives -1.
            GameObject go = Make.Object(name, parent, position, typeof(Rigidbody), typeof(BoxCollider));
            go.layer = LayerMask.NameToLayer("Car");
            go.GetComponent<Rigidbody>().mass = 1000f;
            BoxCollider box = go.GetComponent<BoxCollider>();
            // A 1.4 tall box centred at 0.7 runs from y 0 to 1.4, so the car rests on its origin;
            // it is 2 wide and 4 long along Z.
            box.center = new Vector3(0f, 0.7f, 0f);
            box.size = new Vector3(2f, 1.4f, 4f);
            // Each car gets its own new Material rather than a shared one.
            Make.Add<MeshRenderer>(go, r => r.sharedMaterial = new Material(Shader.Find("Standard")));
            // The COM child sits 0.5 up and is handed to the RCC controller as its centre of mass.
            Transform com = Make.Object("COM", go.transform, new Vector3(0f, 0.5f, 0f)).transform;
            Make.Add<RCCCarControllerV2>(go, r =>
            {
                r.COM = com;
                r.maxspeed = 120f;
            });
            // The hat point is at 1.5, just above the box top at 1.4, and is marked for the Hat
            // slot that Hat() attachments use.
            Make.Add<AttachmentPosition>(Make.Object("HatPosition", go.transform, new Vector3(0f, 1.5f, 0f)), p => p.Slot = AttachmentSlot.Hat);
            // The car component of type T is added last, after the controller and hat point
            // already exist on the object.
            T car = go.AddComponent<T>();
            car.Name = name;
            car.GroundLayers = LayerMask.GetMask("Ground");
            car.InAirGroundDistance = 1.5f;
            // ~0 sets every bit, so damage is taken from all layers.
            car.DamageLayers = ~0;
            car.DialogColor = Color.white;
            // A null callback keeps the defaults above.
            set?.Invoke(car);
            return car;
        }

        /// <summary>A hat: a small body jointed to the car, with its power (if any) under it.</summary>
        public static Attachment Hat(string name, string storeItemId, int price, Type ability)
        {
            // The FixedJoint is not connected here; only its break limits are set.
            GameObject go = Make.Prefab(name, typeof(Rigidbody), typeof(BoxCollider), typeof(FixedJoint));
            go.GetComponent<Rigidbody>().mass = 5f;
            go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            FixedJoint joint = go.GetComponent<FixedJoint>();
            joint.breakForce = 20000f;
            joint.breakTorque = 20000f;
            // A non-null ability type is added as a component on a child named Power.
            if (ability != null)
            {
                Make.Object("Power", go.transform, ability);
            }
            return Make.Add<Attachment>(go, a =>
            {
                a.Slot = AttachmentSlot.Hat;
                a.Name = name;
                a.StoreItemId = storeItemId;
                // StoreItemId and StoreItem.ID hold the same string, and the item's name is the
                // hat's display name.
                a.StoreItem = new StoreItem { ID = storeItemId, Class = StoreItemClass.Hat, Name = name, VirtualCurrencyPrice = price };
                // The icon is a blank 8 by 8 texture with its pivot at the bottom-left corner.
                a.Icon = Sprite.Create(new Texture2D(8, 8), new Rect(0f, 0f, 8f, 8f), Vector2.zero);
            });
        }

        private static void BuildEffectPrefabs()
        {
            GameObject score = Make.Ui("ScoreEffect", Make.PrefabRoot, typeof(Text));
            ScoreEffectPrefab = Make.Add<ScoreEffect>(score, s =>
            {
                s.Interpolation = 10f;
                s.StartingTextColor = Color.white;
            });
            GameObject dialog = Make.Ui("DialogEffect", Make.PrefabRoot, typeof(Image));
            // This Text child is the one Program.Screen reads back from each bubble with
            // GetComponentInChildren<Text>.
            Make.Ui("Text", dialog.transform, typeof(Text));
            DialogEffectPrefab = Make.Add<DialogEffect>(dialog, d =>
            {
                d.Interpolation = 10f;
                d.MaxCharactersInLine = 24;
                d.StartingImageColor = Color.white;
                // Black text on a white bubble image.
                d.StartingTextColor = Color.black;
            });
            GameObject goal = Make.Ui("GoalTextEffect", Make.PrefabRoot, typeof(Text));
            GoalTextEffectPrefab = Make.Add<GoalTextEffect>(goal, g => g.Interpolation = 10f);
        }

        /// <summary>The showroom: a menu car per player car, and the spawn points that show the chosen one.</summary>
        private static void BuildMenuCars(Transform level)
        {
            // Menu cars stand 6 apart along X from x 40: row 0 at 40, row 2 at 52, all at z 40 and
            // 0.05 above the ground.
            for (int i = 0; i < CarTable.GetLength(0); i++)
            {
                // Copied to a local so the lambda captures this row's id, not the shared loop
                // counter; the unsold Hatchback gets an empty id.
                string id = CarTable[i, 1];
                Car<PlayerMenuCar>(CarTable[i, 0], level, new Vector3(40f + 6f * i, 0.05f, 40f), c => c.StoreItemId = id);
            }
            // Two separate spawn points, one flagged for levels and one for attachments, 10 apart
            // on X.
            Make.Add<PlayerMenuSpawn>(Make.Object("LevelSpawn", level, new Vector3(0f, 0.05f, 0f)), s => s.LevelSpawn = true);
            Make.Add<PlayerMenuSpawn>(Make.Object("AttachmentSpawn", level, new Vector3(10f, 0.05f, 0f)), s => s.AttachmentSpawn = true);
        }
    }
}
