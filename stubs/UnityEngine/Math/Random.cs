// Stand-in for UnityEngine.Random: random numbers from one System.Random.
namespace UnityEngine {
	public static class Random {
		static readonly System.Random rng = new System.Random();

		// min and max both included.
		public static float Range(float min, float max) {
			float t = rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);
			return min + (max - min) * t;
		}

		// max excluded (unless min == max); with min > max the result is in (max, min].
		public static int Range(int min, int max) {
			if (min < max) return rng.Next(min, max);
			if (min == max) return min;
			return max + 1 + rng.Next(min - max);
		}
	}
}
