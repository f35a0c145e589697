// Stand-in for Unity's Input: axes by name, keys and the accelerometer, set by the host (or a test)
// and read by the game; "down" means pressed since the previous frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        LeftShift = 304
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

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static bool GetButton(string buttonName)
        {
            return GetAxis(buttonName) != 0f;
        }

        public static bool GetButtonDown(string buttonName)
        {
            return GetButton(buttonName) && (!previousAxes.TryGetValue(buttonName, out float v) || v == 0f);
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !previousKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !keys.Contains(key) && previousKeys.Contains(key);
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
