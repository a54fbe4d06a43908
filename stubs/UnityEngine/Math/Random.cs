// Stand-in for the engine's Random: one deterministic generator (seed 12345 until re-seeded) behind value, Range and seed.
namespace UnityEngine {
	public static class Random {
		static int currentSeed = 12345;
		static System.Random generator = new System.Random(currentSeed);

		public static int seed {
			get { return currentSeed; }
			set { currentSeed = value; generator = new System.Random(value); }
		}

		// Next() returns 0 .. int.MaxValue - 1, so this covers [0, 1] with both ends included.
		public static float value { get { return (float)(generator.Next() / (double)(int.MaxValue - 1)); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// min is included and max excluded, also when max < min; equal bounds give min.
		public static int Range(int min, int max) {
			if (min < max) return (int)(min + generator.NextInt64((long)max - min));
			if (min > max) return (int)(min - generator.NextInt64((long)min - max));
			return min;
		}
	}
}
