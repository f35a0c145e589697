// Stand-in for Unity's Time: scaled and unscaled frame times, the fixed step and a simulated
// real-time clock, all advanced by EngineLoop.Step.
namespace UnityEngine
{
    public static class Time
    {
        private static float scaledDelta;
        private static bool inFixedStep;
        private static float levelLoadTime;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float maximumDeltaTime = 1f / 3f;

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : scaledDelta; }
        }

        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// time keeps its frame value inside a fixed step; Unity returns fixedTime there instead.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeSinceLevelLoad
        {
            get { return time - levelLoadTime; }
        }

        internal static void BeginFrame(float realDelta)
        {
            frameCount++;
            unscaledDeltaTime = realDelta;
            unscaledTime += realDelta;
            // Advanced only by the simulated frame delta, not read from a real clock as in Unity.
            realtimeSinceStartup += realDelta;
            scaledDelta = Mathf.Min(realDelta, maximumDeltaTime) * timeScale;
            time += scaledDelta;
        }

        internal static void BeginFixedStep()
        {
            fixedTime += fixedDeltaTime;
            inFixedStep = true;
        }

        internal static void EndFixedStep()
        {
            inFixedStep = false;
        }

        internal static void Reset()
        {
            scaledDelta = 0f;
            inFixedStep = false;
            levelLoadTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            fixedTime = 0f;
            frameCount = 0;
        }

        internal static void LevelLoaded()
        {
            levelLoadTime = time;
        }
    }
}
