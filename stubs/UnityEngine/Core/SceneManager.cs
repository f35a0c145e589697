// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by builders that the host
// registers per scene name; loads build a new scene over frames, unloads destroy its objects.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int nextHandle = 1;
        internal readonly string name;
        internal readonly int handle = nextHandle++;
        internal bool isLoaded;

        internal SceneData(string name)
        {
            this.name = name;
        }
    }

    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public int handle
        {
            get { return data == null ? 0 : data.handle; }
        }

        public GameObject[] GetRootGameObjects()
        {
            // Unity throws for a scene that is not loaded; this stub just returns the root objects
            // tagged with its data, which may be none.
            SceneData d = data;
            return GameObject.AllObjects().FindAll(go => go.transform.parent == null && go.sceneData == d).ToArray();
        }

        public override bool Equals(object obj)
        {
            return obj is Scene s && s.data == data;
        }

        public override int GetHashCode()
        {
            return handle;
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> loaded = new List<SceneData>();
        private static readonly Queue<KeyValuePair<AsyncOperation, Action>> operations = new Queue<KeyValuePair<AsyncOperation, Action>>();
        private static SceneData active;
        private static SceneData building;
        private static int waitedFrames;
        internal static readonly SceneData DontDestroyScene = new SceneData("DontDestroyOnLoad") { isLoaded = true };

        /// <summary>The number of frames an asynchronous load or unload takes.</summary>
        public const int FramesPerOperation = 2;

        /// <summary>Registers what a scene holds: the builder creates its objects (the host's part).</summary>
        public static void RegisterBuilder(string sceneName, Action build)
        {
            builders[sceneName] = build;
        }

        /// <summary>Where a new root object goes: the scene being built, else the active scene.</summary>
        internal static SceneData TargetScene
        {
            get
            {
                if (building != null)
                {
                    return building;
                }
                if (active == null)
                {
                    active = new SceneData("Untitled") { isLoaded = true };
                    loaded.Add(active);
                }
                return active;
            }
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !scene.data.isLoaded)
            {
                return false;
            }
            active = scene.data;
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.Find(s => s.name == name));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // The scene is built within this call; Unity's LoadScene finishes loading only in the
            // next frame.
            Build(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            return Enqueue(() => Build(sceneName, mode));
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // A loaded scene passes this check even if it is the only one; Unity refuses to unload
            // the last loaded scene, while here the active scene then becomes null.
            if (scene.data == null || !scene.data.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            SceneData data = scene.data;
            return Enqueue(() => Unload(data));
        }

        private static AsyncOperation Enqueue(Action work)
        {
            AsyncOperation op = new AsyncOperation();
            operations.Enqueue(new KeyValuePair<AsyncOperation, Action>(op, work));
            return op;
        }

        /// <summary>Advances the queued operations, one at a time (called by the frame loop).</summary>
        internal static void Tick()
        {
            if (operations.Count == 0)
            {
                return;
            }
            KeyValuePair<AsyncOperation, Action> next = operations.Peek();
            waitedFrames++;
            // Each queued load or unload waits a fixed FramesPerOperation frames here, whatever
            // the scene; in Unity the wait depends on the scene being loaded.
            if (waitedFrames < FramesPerOperation || !next.Key.allowSceneActivation)
            {
                return;
            }
            operations.Dequeue();
            waitedFrames = 0;
            next.Value();
            next.Key.Complete();
        }

        internal static void Reset()
        {
            loaded.Clear();
            operations.Clear();
            active = null;
            waitedFrames = 0;
        }

        private static void Build(string sceneName, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    Unload(s);
                }
            }
            SceneData data = new SceneData(sceneName);
            SceneData previous = building;
            building = data;
            EngineLoop.deferActivation++;
            try
            {
                build();
            }
            finally
            {
                EngineLoop.deferActivation--;
                building = previous;
            }
            data.isLoaded = true;
            loaded.Add(data);
            if (mode == LoadSceneMode.Single || active == null)
            {
                active = data;
                Time.LevelLoaded();
            }
            foreach (GameObject root in new Scene(data).GetRootGameObjects())
            {
                EngineLoop.ActivateTree(root);
            }
        }

        private static void Unload(SceneData data)
        {
            foreach (GameObject root in new Scene(data).GetRootGameObjects())
            {
                EngineLoop.DestroyNow(root);
            }
            data.isLoaded = false;
            loaded.Remove(data);
            if (active == data)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
        }
    }
}
