// Stand-in for Unity's engine (Time), written for this project: game time advanced by the player loop's frames
// (not the wall clock). deltaTime is scaled by timeScale (0 freezes it), unscaledDeltaTime is not; inside
// FixedUpdate deltaTime is fixedDeltaTime and time is the fixed time.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static double s_Realtime;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;
        private static float scale = 1f;

        internal static void Reset()
        {
            s_Time = 0;
            s_UnscaledTime = 0;
            s_Realtime = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixed = false;
            scale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
        }

        internal static void BeginFrame(float _dt, bool _paused)
        {
            s_Realtime += _dt;
            if (_paused)
            {
                return;
            }
            s_FrameCount++;
            s_UnscaledDeltaTime = _dt;
            s_UnscaledTime += _dt;
            s_DeltaTime = System.Math.Min(_dt, maximumDeltaTime) * scale;
            s_Time += s_DeltaTime;
        }

        public static float time => s_InFixed ? (float)s_FixedTime : (float)s_Time;

        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;

        public static float unscaledTime => (float)s_UnscaledTime;

        public static float unscaledDeltaTime => s_UnscaledDeltaTime;

        public static float realtimeSinceStartup => (float)s_Realtime;

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float maximumDeltaTime { get; set; } = 1f / 3f;

        public static int frameCount => s_FrameCount;

        public static float timeScale
        {
            get { return scale; }
            set { scale = value < 0f ? 0f : value; }
        }
    }
}
