// Stand-in for UnityEngine.Random: a seedable System.Random with Unity's ranges.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		/// <summary>
		/// A seed gives System.Random's sequence, not the one Unity's own generator gives for that
		/// seed, so seeded values differ from Unity.
		/// </summary>
		public static void InitState(int seed) { s_Seed = seed; s_Random = new System.Random(seed); }

		[Obsolete("Deprecated. Use InitState() function instead.")]
		public static int seed { get { return s_Seed; } set { InitState(value); } }

		// Between 0 and 1, both inclusive.
		public static float value { get { return (float)(s_Random.Next() / (double)(int.MaxValue - 1)); } }

		// Between min and max, both inclusive.
		public static float Range(float min, float max) { return min + (max - min) * value; }

		// Between min (inclusive) and max (exclusive); min when they are equal.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return (int)(min + (long)(s_Random.NextDouble() * ((long)max - min)));
			return (int)(max + 1 + (long)(s_Random.NextDouble() * ((long)min - max)));
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double angle = s_Random.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(s_Random.NextDouble());
				return new Vector2((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r));
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				double z = s_Random.NextDouble() * 2.0 - 1.0, angle = s_Random.NextDouble() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(Math.Cos(angle) * r), (float)(Math.Sin(angle) * r), (float)z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(s_Random.NextDouble(), 1.0 / 3.0); } }
	}
}
