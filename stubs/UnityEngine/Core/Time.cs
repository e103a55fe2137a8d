// Stand-in for the Unity engine: Time. Simulated clock: each EngineLoop.Frame lasts
// EngineLoop.FrameTime seconds (scaled by timeScale for the game clock).
namespace UnityEngine
{
	public static class Time
	{
		internal static double s_Time, s_Unscaled;
		static float s_TimeScale = 1f;

		public static float time => (float)s_Time;
		public static float deltaTime => EngineLoop.FrameTime * s_TimeScale;
		public static float unscaledTime => (float)s_Unscaled;
		public static float unscaledDeltaTime => EngineLoop.FrameTime;
		public static float realtimeSinceStartup => (float)s_Unscaled;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; internal set; }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Advance()
		{
			s_Time += (double)EngineLoop.FrameTime * s_TimeScale;
			s_Unscaled += EngineLoop.FrameTime;
		}

		internal static void Reset()
		{
			s_Time = s_Unscaled = 0;
			s_TimeScale = 1f;
			frameCount = 0;
		}
	}
}
