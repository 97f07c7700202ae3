// Stand-in for Unity's Time: the host loop's simulated clock, 1/60 s a frame times timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeValue, unscaledTimeValue, fixedTimeValue;
        internal static bool inFixedStep;
        static float frameDeltaTime = Host.FrameTime;

        // Inside a fixed step, deltaTime and time are those of the step, as in FixedUpdate.
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDeltaTime;
        public static float unscaledDeltaTime => Host.FrameTime;
        public static float time => (float)(inFixedStep ? fixedTimeValue : timeValue);
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame()
        {
            frameCount++;
            frameDeltaTime = Host.FrameTime * timeScale;
            timeValue += frameDeltaTime;
            unscaledTimeValue += Host.FrameTime;
        }

        internal static void Reset()
        {
            timeValue = unscaledTimeValue = fixedTimeValue = 0;
            inFixedStep = false;
            frameDeltaTime = Host.FrameTime;
            fixedDeltaTime = 0.02f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}
