// Stand-in for Unity's Application: platform flags that the host sets, the persistent data folder,
// OpenURL (remembered and logged) and the log callback.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public static class Application
    {
        private static string dataPath = Path.Combine(Path.GetTempPath(), "crossing-data");

        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static bool isEditor { get; set; }
        public static bool isMobilePlatform { get; set; }
        public static bool isPlaying { get; set; } = true;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>The last URL the game asked to open.</summary>
        public static string LastOpenedURL { get; private set; }

        /// <summary>The folder for PlayerPrefs and the game's files; the host and each test choose it.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set
            {
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        public static void OpenURL(string url)
        {
            LastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }
    }
}
