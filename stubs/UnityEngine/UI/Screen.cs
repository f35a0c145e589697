// Stand-in for Unity's Screen and SleepTimeout: the size of the (invisible) screen in pixels, which
// the host may set (1280x720 by default), full-screen flag and the sleep timeout.
namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>Width in pixels; the host may set it.</summary>
        public static int width { get; set; } = 1280;

        /// <summary>Height in pixels; the host may set it.</summary>
        public static int height { get; set; } = 720;

        public static bool fullScreen { get; set; }

        /// <summary>Seconds of inactivity before the device sleeps, or a SleepTimeout constant.</summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            Screen.fullScreen = fullscreen;
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
