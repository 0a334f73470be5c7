// Stand-in for Unity's UnityEngine.Time: time advances by a fixed step each frame (see EngineLoop).
namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float unscaledDeltaTime = 1f / 60f;
		public static float deltaTime { get { return unscaledDeltaTime * timeScale; } }
		public static float time { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}
}
