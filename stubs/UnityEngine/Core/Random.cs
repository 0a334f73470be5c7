// Stand-in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		public static void InitState(int aSeed) { _random = new System.Random(aSeed); }
		/// <summary>
		/// value and float Range stay below the top; Unity's include it.
		/// </summary>
		public static float value { get { return (float)_random.NextDouble(); } }
		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
		public static float Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }
	}
}
