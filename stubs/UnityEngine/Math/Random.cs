// Stand-in for Unity's engine (UnityEngine): Random (seeded, repeatable).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		/// <summary>Engine reset: back to the fixed start seed 0.</summary>
		internal static void ResetState() { rng = new System.Random(0); }

		/// <summary>0..1, both ends included.</summary>
		public static float value { get { return rng.Next(0, 0x1000001) / (float)0x1000000; } }

		/// <summary>min..max, both ends included.</summary>
		public static float Range(float min, float max) { return min + (max - min) * value; }

		/// <summary>min..max-1; min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min < max) return rng.Next(min, max);
			if (min == max) return min;
			return min - rng.Next(0, min - max);
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f) return p;
				}
			}
		}
	}
}
