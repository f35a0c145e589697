// Stand-in for Unity's Input: axes by name, keys and the accelerometer, set by the host (or a test)
// and read by the game; "down" means pressed since the previous frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        A = 97,
        D = 100,
        G = 103,
        I = 105,
        Q = 113,
        S = 115,
        T = 116,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly Dictionary<string, float> previousAxes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f);

        /// <summary>Holds an axis at a value until it is set again (the host's input).</summary>
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        /// <summary>Holds a key down or releases it (the host's input).</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !previousKeys.Contains(key);
        }

        internal static void Reset()
        {
            axes.Clear();
            keys.Clear();
            EndFrame();
        }

        internal static void EndFrame()
        {
            previousAxes.Clear();
            foreach (KeyValuePair<string, float> a in axes)
            {
                previousAxes[a.Key] = a.Value;
            }
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
        }
    }
}
