// Stand-in for Unity's Time (UnityEngine): driven by Engine.Step with a fixed frame step, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled;
        static float s_TimeScale = 1f;

        public static float time => (float)s_Time;
        /// <summary>
        /// Holds 1/30 before any Advance; Unity's deltaTime instead reports the real last frame's
        /// length.
        /// </summary>
        public static float deltaTime { get; internal set; } = 1f / 30f;
        public static int frameCount { get; internal set; }

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = value < 0f ? 0f : value;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * s_TimeScale;
            s_Time += deltaTime;
            s_Unscaled += step;
        }

        internal static void Reset(float step)
        {
            s_Time = s_Unscaled = 0;
            s_TimeScale = 1f;
            frameCount = 0;
            deltaTime = step;
        }
    }
}
