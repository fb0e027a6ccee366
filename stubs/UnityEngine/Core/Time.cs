// Stand-in for the Unity engine: Time (advanced only by Host.Step).
namespace UnityEngine
{
    public partial class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static float s_TimeScale = 1f;
        internal static float s_FixedDeltaTime = 0.02f;
        internal static int s_FrameCount;
        internal static bool s_InFixedStep;

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0;
            s_UnscaledDeltaTime = 0;
            s_TimeScale = 1f;
            s_FixedDeltaTime = 0.02f;
            s_FrameCount = 0;
            s_InFixedStep = false;
        }

        // Inside FixedUpdate, time and deltaTime are the fixed step's, as in Unity.
        public static float time { get { return (float)(s_InFixedStep ? s_FixedTime : s_Time); } }

        public static float deltaTime { get { return s_InFixedStep ? s_FixedDeltaTime : s_DeltaTime; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }

        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value; }
        }
    }
}
