// The playable levels: their info for LevelParent and the builders of their scenes. Each area of
// the game adds what its jobs need to a level through the partial methods below.
using Crossing.Interface;
using Crossing.Levels;
using Crossing.Levels.Interface;
using Crossing.Levels.Traffic;
using Crossing.Services;
using FullInspector;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Crossing.Host
{
    public static partial class Scenes
    {
        static partial void RegisterLevels()
        {
            Levels.Clear();
            Levels.Add(Info("City", "Downtown", "city", "Cause chaos in the endless city traffic.", LeaderboardName.Infinite));
            Levels.Add(Info("Stunt", "Stunt Zero", "stunt", "Jump, flip and crash for stunt points.", LeaderboardName.StuntZero));
            foreach (SharedInstance<LevelInfo> info in Levels)
            {
                SharedInstance<LevelInfo> level = info;
                SceneManager.RegisterBuilder(info.Instance.SceneName, () => BuildLevel(level));
            }
        }

        /// <summary>A level scene: the Level, the ground, the player's spawn and the level's own menu.</summary>
        private static void BuildLevel(SharedInstance<LevelInfo> info)
        {
            GameObject level = Make.Object("Level", null, typeof(Level));
            level.GetComponent<Level>().Info = info;
            Ground(level.transform, Vector3.zero, new Vector3(60f, 1f, 2000f));
            Make.Add<PlayerSpawn>(Make.Object("PlayerSpawn", level.transform, new Vector3(0f, 0.05f, 0f)), s =>
            {
                s.Delay = 0.2f;
                s.ControllableDelay = 0.5f;
                s.StartingImpulse = 5f;
            });

            GameObject canvas = Make.Ui("LevelCanvas", level.transform, typeof(Canvas), typeof(LevelInterface));
            canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
            LevelMenu menu = Make.Add<LevelMenu>(Make.Ui("LevelMenu", canvas.transform));
            menu.StartScreen = Screen<LevelIntroScreen>(menu.transform);
            Screen<EmptyScreen>(menu.transform).name = "Empty";
            Screen<LevelOutroScreen>(menu.transform);

            AddToLevelRoad(level.transform, info.Instance);
            AddToLevelWorld(level.transform, info.Instance);
            AddToLevelPlay(level.transform, info.Instance);
            AddToLevelEndOfRun(level.transform, info.Instance);
        }

        /// <summary>What each area adds to a level: the road, the world, play, the end of the run.</summary>
        static partial void AddToLevelRoad(Transform level, LevelInfo info);

        static partial void AddToLevelWorld(Transform level, LevelInfo info);

        static partial void AddToLevelPlay(Transform level, LevelInfo info);

        static partial void AddToLevelEndOfRun(Transform level, LevelInfo info);
    }
}
