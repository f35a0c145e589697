// The scenes Unity would load: the host registers a builder for each scene name. The main scene
// holds the managers, the camera and the menus; the levels are loaded into it additively.
using System.Collections.Generic;
using Crossing.Cameras;
using Crossing.Effects;
using Crossing.Interface;
using Crossing.Interface.Social;
using Crossing.Levels;
using Crossing.Levels.Setup;
using Crossing.Services;
using Crossing.Utility;
using Crossing.Utility.Pools;
using FullInspector;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Key under which Register hands BuildMain to SceneManager.RegisterBuilder; the level
        /// scenes are registered under their own LevelInfo.SceneName values instead.
        /// </summary>
        public const string Main = "Main";

        /// <summary>
        /// Null until Register assigns it. BuildMain gives it to the LevelParent and BuildMenuLevel
        /// gives it to the menu Level, so Register has to run before either builder does.
        /// </summary>
        public static SharedInstance<LevelInfo> MenuLevel;
        /// <summary>
        /// Starts empty. BuildMain passes whatever it holds at that moment to
        /// LevelParent.Levels.AddRange, so an entry added after the main scene is built does not
        /// reach the LevelParent that way.
        /// </summary>
        public static List<SharedInstance<LevelInfo>> Levels = new List<SharedInstance<LevelInfo>>();

        /// <summary>
        /// The order of these steps matters. MenuLevel has to exist before its builder is
        /// registered, because the registration reads MenuLevel.Instance.SceneName, which Info set
        /// to "Menu" from its first argument. RegisterLevels is a partial method, so the call does
        /// nothing unless some part of the class implements it.
        /// </summary>
        public static void Register()
        {
            SceneManager.RegisterBuilder(Main, BuildMain);
            MenuLevel = Info("Menu", "Menu", "menu", string.Empty, LeaderboardName.Infinite);
            SceneManager.RegisterBuilder(MenuLevel.Instance.SceneName, BuildMenuLevel);
            RegisterLevels();
        }

        /// <summary>
        /// Builds a fresh wrapper on each call. The wrapper's name takes the display name, while
        /// the scene name lives only in Instance.SceneName, which is what the builders are
        /// registered under. Example: Info("Menu", "Menu", "menu", ...) gives a wrapper named
        /// "Menu" around scene "Menu" with identifier "menu".
        /// </summary>
        private static SharedInstance<LevelInfo> Info(string scene, string name, string id, string description, LeaderboardName board)
        {
            SharedInstance<LevelInfo> info = new SharedInstance<LevelInfo>();
            info.name = name;
            info.Instance = new LevelInfo
            {
                SceneName = scene,
                LevelName = name,
                LevelIdentifier = id,
                LevelDescription = description,
                ScoreLeaderboard = board
            };
            return info;
        }

        /// <summary>
        /// Builds the persistent scene in a fixed order: the inactive prefab root and the prefabs
        /// first, then the managers, services, LevelParent, camera and effect pools, and the menus
        /// last. BuildMenus runs last because its AddToMain calls look up objects made here, such
        /// as the EffectsFactory and the PoolManager through FindObjectOfType.
        /// </summary>
        private static void BuildMain()
        {
            Make.PrefabRoot = Make.Object("Prefabs").transform;
            // Deactivating the root makes every object parented under it inactive in the
            // hierarchy. Templates built under Make.PrefabRoot therefore do not run in the scene,
            // while a clone placed under an active parent can be active.
            Make.PrefabRoot.gameObject.SetActive(false);
            // Must run before the code below reads PlayerCars and Hats for the PartRepository and
            // before the menus use the prefab fields.
            BuildPrefabs();

            GameObject managers = Make.Object("Managers");
            Make.Add<StateManager>(managers);
            Make.Add<Settings>(managers);
            Make.Add<LocalStore>(managers, s => s.Version = "1");
            Make.Add<TimeManager>(managers, t =>
            {
                t.ChangeSpeed = 0.1f;
                t.PhysicsFactor = 0.02f;
                t.MinimumTimeScale = 0.05f;
            });
            Make.Add<InputWrapper>(managers);
            Make.Add<LevelScore>(managers, s => s.IdleTime = 3f);
            Make.Add<PartRepository>(managers, r =>
            {
                r.PlayerCars.AddRange(PlayerCars);
                r.CarAttachments.AddRange(Hats);
            });
            Make.Add<LevelConfigurator>(managers);
            Make.Add<PoolManager>(managers);
            Make.Add<FastPoolManager>(managers);
            // Unity's UI only receives pointer and keyboard events through an EventSystem in the
            // scene, so the canvases built in BuildMenus depend on this object.
            Make.Object("EventSystem", null, typeof(EventSystem));
            // Make.Add returns the added component, so music.gameObject is the new Music object,
            // and MusicPlayer goes on the same object as its AudioSource.
            AudioSource music = Make.Add<AudioSource>(Make.Object("Music"));
            Make.Add<MusicPlayer>(music.gameObject, m =>
            {
                // AudioClip.Create takes the length in samples, then channels and frequency. 44100
                // * 30 samples at 44100 Hz is a 30-second stereo clip, and the playlist songs are
                // 60 and 45 seconds; no sample data is written into them here.
                m.StartingSong = AudioClip.Create("Start", 44100 * 30, 2, 44100, false);
                m.Playlist.Add(AudioClip.Create("Song 1", 44100 * 60, 2, 44100, false));
                m.Playlist.Add(AudioClip.Create("Song 2", 44100 * 45, 2, 44100, false));
            });

            // The PlayFabService object is created as a child of Services, whose object carries
            // the ServiceManager.
            GameObject services = Make.Object("Services", null, typeof(ServiceManager));
            GameObject playFab = Make.Object("PlayFab", services.transform, typeof(PlayFabService));
            PlayFabService service = playFab.GetComponent<PlayFabService>();
            service.DefaultCurrencyName = "CO";
            // These mappings are set through Make.Set, with the member named as a string rather
            // than assigned directly. A key repeated in either initializer makes Dictionary.Add
            // throw an ArgumentException while the scene is built.
            Make.Set(service, "LeaderboardMapping", new Dictionary<LeaderboardName, string>
            {
                { LeaderboardName.Infinite, "score" },
                { LeaderboardName.StuntZero, "stuntzero" }
            });
            Make.Set(service, "ItemClassMapping", new Dictionary<string, StoreItemClass>
            {
                { "car", StoreItemClass.Car },
                { "hat", StoreItemClass.Hat }
            });

            // MenuLevel must already be set by Register when this LevelParent is configured, or it
            // receives null.
            Make.Add<LevelParent>(Make.Object("LevelParent"), p =>
            {
                p.MenuLevel = MenuLevel;
                p.Levels.AddRange(Levels);
                p.MinLoadingTime = 0.5f;
            });

            BuildCamera();
            Make.Object("PhotoAlbum", null, typeof(PhotoAlbum));
            Make.Add<EffectsFactory>(Make.Object("Effects"), f =>
            {
                // Every pool comes from the Pool helper, so all of them share the same FastPool
                // settings and differ only in the prefab name passed to Make.Prefab.
                f.SparksFastPool = Pool("Sparks");
                f.HitFastPool = Pool("Hit");
                f.MuzzleFlashFastPool = Pool("MuzzleFlash");
                f.BulletFastPool = Pool("Bullet");
                // Only the bullet pool switches its item notification to SendMessage.
                // AddToMainWorld later adds a LineRenderer and a BulletEffect to this pool's
                // SourcePrefab.
                f.BulletFastPool.NotificationType = PoolItemNotificationType.SendMessage;
                f.LargeExplosionFastPool = Pool("LargeExplosion");
                f.PickupFastPool = Pool("Pickup");
                f.PickupFoodFastPool = Pool("PickupFood");
                f.PickupCoinFastPool = Pool("PickupCoin");
                f.BloodFastPool = Pool("Blood");
                // ~0 has all 32 bits set, so explosions consider every layer.
                f.ExplosionLayers = ~0;
            });
            BuildMenus();
        }

        private static FastPool Pool(string name)
        {
            // Each call asks Make.Prefab for the named object and passes it to FastPool with the
            // same fixed arguments: null, true, 0 and 8.
            return new FastPool(Make.Prefab(name), null, true, 0, 8);
        }

        /// <summary>
        /// The MainCamera tag is what Unity's Camera.main looks for. The UI camera is a child
        /// object, so it moves and turns with the main camera.
        /// </summary>
        private static void BuildCamera()
        {
            GameObject cameraObject = Make.Object("Camera", null, typeof(Camera));
            cameraObject.tag = "MainCamera";
            CrossingCamera crossing = Make.Add<CrossingCamera>(cameraObject, c =>
            {
                c.DefaultLookInterpolation = 0.05f;
                c.DefaultMoveInterpolation = 0.05f;
                c.DefaultFovInterpolation = 0.05f;
            });
            crossing.UICamera = Make.Object("UICamera", cameraObject.transform, typeof(Camera)).GetComponent<Camera>();
            crossing.Positions = new List<CameraPosition>();
            GameObject positions = Make.Object("Positions");
            // Each group gets exactly one position with Default set to true. CarIngame also gets
            // Far with Default set to false, so Chase is its default and Far the other choice.
            AddCameraPosition(positions, "Menu", CameraPosition.CameraPositionGroup.Default, new Vector3(0f, 3f, -8f), true);
            AddCameraPosition(positions, "Chase", CameraPosition.CameraPositionGroup.CarIngame, new Vector3(0f, 3f, -7f), true);
            AddCameraPosition(positions, "Far", CameraPosition.CameraPositionGroup.CarIngame, new Vector3(0f, 6f, -12f), false);
            AddCameraPosition(positions, "Dead", CameraPosition.CameraPositionGroup.CarDead, new Vector3(4f, 4f, -6f), true);
            AddCameraPosition(positions, "Paused", CameraPosition.CameraPositionGroup.CarPaused, new Vector3(3f, 2f, 5f), true);
            AddCameraPosition(positions, "Goal", CameraPosition.CameraPositionGroup.CarGoal, new Vector3(0f, 8f, -10f), true);
            AddCameraPosition(positions, "Slomo", CameraPosition.CameraPositionGroup.CarSlomo, new Vector3(2f, 1.5f, 4f), true);
        }

        private static void AddCameraPosition(GameObject parent, string name, CameraPosition.CameraPositionGroup group, Vector3 offset, bool isDefault)
        {
            // Every position shares the look-at offset (0, 1, 0) and a look and move interpolation
            // of 0.05, the same value the camera's defaults use. Only the name, group, offset and
            // Default flag differ, and the object and the component carry the same name.
            Make.Add<CameraPosition>(Make.Object(name, parent.transform), p =>
            {
                p.Name = name;
                p.Group = group;
                p.RelativeOffset = offset;
                p.RelativeLookAtOffset = new Vector3(0f, 1f, 0f);
                p.LookInterpolation = 0.05f;
                p.MoveInterpolation = 0.05f;
                p.Default = isDefault;
            });
        }

        /// <summary>
        /// Builds two menus on one canvas: first the game menu with its screens, then the social
        /// menu. All game screens exist before the GameScreen lookup and before the AddToMain calls
        /// that set the screens up per area.
        /// </summary>
        private static void BuildMenus()
        {
            GameObject canvas = Make.Ui("Canvas", null, typeof(Canvas));
            Make.Add<Fade>(Make.Ui("Fade", canvas.transform, typeof(Image)), f =>
            {
                f.StartFaded = true;
                f.FadeInDuration = 0.3f;
                f.FadeOutDuration = 0.3f;
                f.FadeEase = GoEaseType.Linear;
            });
            Make.Add<EffectInterface>(Make.Ui("Effects", canvas.transform), e =>
            {
                e.ScoreEffectPrefab = ScoreEffectPrefab;
                e.ChatDialogEffectPrefab = DialogEffectPrefab;
                e.GoalTextEffectPrefab = GoalTextEffectPrefab;
            });

            GameMenu menu = Make.Add<GameMenu>(Make.Ui("GameMenu", canvas.transform));
            LoadingScreen loading = Screen<LoadingScreen>(menu.transform);
            // The string equals the object name that Screen gives MainScreen, which is
            // typeof(MainScreen).Name.
            loading.NextScreen = "MainScreen";
            loading.Hints = new[]
            {
                new LoadingScreen.Hint { Title = "Pro tip:", Text = "Hats have powers: press fire." },
                new LoadingScreen.Hint { Title = "Pro tip:", Text = "Police give up when you slow down... or do they?" }
            };
            menu.StartScreen = loading;
            Screen<MainScreen>(menu.transform);
            Screen<ProfileScreen>(menu.transform);
            Screen<SettingsScreen>(menu.transform);
            Screen<LevelsScreen>(menu.transform);
            Screen<ChooseCarScreen>(menu.transform);
            Screen<ChooseAttachmentScreen>(menu.transform);
            Screen<IntroWaitScreen>(menu.transform);
            Screen<GameScreen>(menu.transform);
            Screen<PauseScreen>(menu.transform);
            Screen<OutroWaitScreen>(menu.transform);
            Screen<GameOverScreen>(menu.transform);
            Screen<LeaderboardScreen>(menu.transform);
            Screen<ShareScreen>(menu.transform);
            // Setting includeInactive to true lets the lookup find the GameScreen even when its
            // object is inactive.
            GameScreen game = menu.GetComponentInChildren<GameScreen>(true);
            game.TotalScoreFormat = "{0}";
            game.CurrencyFormat = "{0}";
            game.LevelSpecificScoreFormat = "{0}";
            // The custom format "0" rounds to a whole number, so a timer value of 12.6 is shown as
            // 13.
            game.TimerFormat = "{0:0}";
            game.TotalScoreCountSpeed = 5f;
            // These run after every screen and the EffectsFactory exist. Each is a partial method,
            // so an area with no implementation adds nothing.
            AddToMainMenus(menu);
            AddToMainRoad(menu);
            AddToMainWorld(menu);
            AddToMainPlay(menu);
            AddToMainEndOfRun(menu);

            // A second menu with its own start screen, SocialMainScreen, and a SocialGameScreen
            // beside it.
            SocialMenu social = Make.Add<SocialMenu>(Make.Ui("SocialMenu", canvas.transform));
            SocialMainScreen header = Screen<SocialMainScreen>(social.transform);
            header.DefaultCurrencyText = "0";
            social.StartScreen = header;
            Screen<SocialGameScreen>(social.transform);
        }

        /// <summary>
        /// Names the UI object after the component type, adds the component, then lets Make.Fill
        /// populate it. For example, Screen&lt;PauseScreen&gt; makes an object named "PauseScreen".
        /// </summary>
        private static T Screen<T>(Transform menu) where T : Component
        {
            GameObject go = Make.Ui(typeof(T).Name, menu);
            T screen = go.AddComponent<T>();
            Make.Fill(screen);
            return screen;
        }

        /// <summary>What each area adds to the main scene (screens' settings, its own objects).</summary>
        static partial void AddToMainMenus(GameMenu menu);

        static partial void AddToMainRoad(GameMenu menu);

        static partial void AddToMainWorld(GameMenu menu);

        static partial void AddToMainPlay(GameMenu menu);

        static partial void AddToMainEndOfRun(GameMenu menu);

        /// <summary>
        /// BuildMenuLevel calls the menus part before the world part.
        /// </summary>
        static partial void AddToMenuLevelMenus(Transform level);

        static partial void AddToMenuLevelWorld(Transform level);

        /// <summary>
        /// Called last in Register, after MenuLevel is registered.
        /// </summary>
        static partial void RegisterLevels();

        private static void BuildMenuLevel()
        {
            // The level's Info is MenuLevel, set by Register. The ground is a 200 by 200 box whose
            // top is at y 0.
            GameObject level = Make.Object("Level", null, typeof(Level));
            level.GetComponent<Level>().Info = MenuLevel;
            Ground(level.transform, Vector3.zero, new Vector3(200f, 1f, 200f));
            BuildMenuCars(level.transform);
            AddToMenuLevelMenus(level.transform);
            AddToMenuLevelWorld(level.transform);
        }

        /// <summary>A static box to drive and stand on, its top at the given height.</summary>
        public static GameObject Ground(Transform parent, Vector3 top, Vector3 size)
        {
            // The box's center is placed half its height below top, so its top face lands on top.
            // For top (0, 0, 0) and height 1 the center is at y -0.5 and the box spans -1 to 0.
            // This holds as long as the collider's center stays at its default of zero.
            GameObject ground = Make.Object("Ground", parent, top - new Vector3(0f, size.y / 2f, 0f), typeof(BoxCollider));
            ground.GetComponent<BoxCollider>().size = size;
            ground.layer = LayerMask.NameToLayer("Ground");
            return ground;
        }
    }
}
