// Stand-in for Unity's QualitySettings: the named quality levels (Unity's default six) and the
// current one. As a Unity standalone player does, the chosen level is kept in PlayerPrefs
// ("UnityGraphicsQuality") and read back at the next start.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private const string PrefsKey = "UnityGraphicsQuality";

        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };

        /// <summary>The names of the quality levels, lowest first.</summary>
        public static string[] names
        {
            get { return (string[])levelNames.Clone(); }
        }

        /// <summary>Unity's per-platform default: Medium on mobile devices, Ultra elsewhere.</summary>
        private static int DefaultLevel
        {
            get { return Application.isMobilePlatform ? 2 : levelNames.Length - 1; }
        }

        public static int GetQualityLevel()
        {
            int level = PlayerPrefs.GetInt(PrefsKey, DefaultLevel);
            return Mathf.Clamp(level, 0, levelNames.Length - 1);
        }

        /// <summary>Switches to a level (clamped to the known ones); applyExpensiveChanges has no extra cost here.</summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
        {
            PlayerPrefs.SetInt(PrefsKey, Mathf.Clamp(index, 0, levelNames.Length - 1));
        }
    }
}
