// Stand-in for Unity's engine: Random (seeded, deterministic).
namespace UnityEngine {
	public static class Random {
		static int s;
		static System.Random rng = new System.Random(0);
		public static int seed { get { return s; } set { s = value; rng = new System.Random(value); } }
		/// <summary>
		/// Results never reach 1 here, unlike Unity, whose range includes 1.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		public static int Range(int min, int max) { return max > min ? rng.Next(min, max) : min; }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
	}
}
