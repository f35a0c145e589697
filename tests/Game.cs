// Starts the game as the host does, each time in a data folder of the test's own, and runs its
// frames. The engine stand-in is one per process, so the tests run one at a time.
using System;
using System.Collections.Generic;
using System.IO;
using Crossing.Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Crossing.Tests
{
    public static class Game
    {
        public static readonly List<string> Log = new List<string>();
        private static int starts;

        static Game()
        {
            Application.logMessageReceived += (condition, trace, type) => Log.Add(condition);
        }

        /// <summary>Starts the game; with no folder, in a new one. Returns the folder.</summary>
        public static string Start(string data = null, bool mobile = false)
        {
            EngineLoop.Reset();
            Log.Clear();
            UnityEngine.Random.InitState(++starts);
            data = data ?? Path.Combine(Path.GetTempPath(), "crossing-test-" + Guid.NewGuid().ToString("N"));
            Application.persistentDataPath = data;
            Application.isMobilePlatform = mobile;
            Application.platform = mobile ? RuntimePlatform.Android : RuntimePlatform.LinuxPlayer;
            Scenes.Register();
            SceneManager.LoadScene(Scenes.Main);
            return data;
        }

        /// <summary>Runs frames until the condition holds; false if it never does.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                EngineLoop.Step();
            }
            return condition();
        }

        /// <summary>Runs one of the host's typed commands.</summary>
        public static void Do(params string[] commands)
        {
            foreach (string c in commands)
            {
                Program.Run(c);
            }
        }
    }
}
