// Stand-in for Unity's UnityEngine.Time, written for this project: the frame clock of the stand-in's frame
// loop. Scaled time advances by the frame time times timeScale; inside FixedUpdate deltaTime is the fixed
// step, as in Unity.
namespace UnityEngine
{
    public static class Time
    {
        internal const float FixedDeltaTime = 0.02f;

        internal static float s_DeltaTime;
        internal static float s_TimeScale = 1f;
        internal static double s_Time;
        internal static double s_RealTime;

        /// <summary>Scaled seconds the current frame covers (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime { get { return s_DeltaTime; } }

        /// <summary>How fast scaled time runs: 1 normal, 0 paused.</summary>
        public static float timeScale
        {
            get { return s_TimeScale; }
            set
            {
                if (value < 0f || float.IsNaN(value))
                {
                    Debug.LogError("Time.timeScale is out of range. When your game is paused set it to 0.");
                    return;
                }
                s_TimeScale = value;
            }
        }

        /// <summary>Scaled seconds since the start (the start of the current frame).</summary>
        public static float time { get { return (float)s_Time; } }

        /// <summary>Unscaled seconds since the start.</summary>
        public static float realtimeSinceStartup { get { return (float)s_RealTime; } }

        internal static void ResetForHost()
        {
            s_DeltaTime = 0f;
            s_TimeScale = 1f;
            s_Time = 0.0;
            s_RealTime = 0.0;
        }
    }
}
