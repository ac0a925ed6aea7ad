// Stand-in for the Unity engine (UnityEngine): plain working replacement written for this project, not Unity's code.
// Simulated time: Host.Step advances it.
namespace UnityEngine
{
	public static class Time
	{
		internal static float deltaTimeValue;
		static float scale = 1;

		// Scaled game time since the start (or the last Host.Reset).
		public static float time => (float)Engine.time;

		// The last frame's step × timeScale.
		public static float deltaTime => deltaTimeValue;

		public static float fixedTime => (float)Engine.time;

		// Unscaled game time.
		public static float realtimeSinceStartup => (float)Engine.realtime;

		public static float timeScale {
			get => scale;
			set => scale = value < 0 ? 0 : value;
		}
	}
}
