// Stand-in engine (not the real engine): game time, advanced by the frame loop at a fixed step.
namespace UnityEngine
{
	public static class Time
	{
		static float sTimeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float fixedDeltaTime { get; set; }
		public static int frameCount { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get { return sTimeScale; } set { sTimeScale = value < 0f ? 0f : value; } }

		static Time() { fixedDeltaTime = 0.02f; }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			realtimeSinceStartup += frameTime;
			deltaTime = frameTime * sTimeScale;
			time += deltaTime;
		}
		internal static void Reset()
		{
			time = 0f; deltaTime = 0f; frameCount = 0; realtimeSinceStartup = 0f; sTimeScale = 1f; fixedDeltaTime = 0.02f;
		}
	}
}
