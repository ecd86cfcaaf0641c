// Stand-in for the Unity engine: Random, one global xorshift128 generator; the same seed gives the same sequence.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private const int DefaultSeed = 0;

		private static int s_Seed;
		private static uint s0, s1, s2, s3;

		static Random()
		{
			seed = DefaultSeed;
		}

		// Setting the seed restarts the sequence; the getter returns the last seed set.
		public static int seed
		{
			get { return s_Seed; }
			set
			{
				s_Seed = value;
				s0 = (uint)value;
				s1 = s0 * 1812433253u + 1u;
				s2 = s1 * 1812433253u + 1u;
				s3 = s2 * 1812433253u + 1u;
			}
		}

		private static uint NextUInt()
		{
			uint t = s0 ^ (s0 << 11);
			s0 = s1;
			s1 = s2;
			s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// A float in [0, 1], both ends included.
		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF; }
		}

		// A float in [min, max], both ends included.
		public static float Range(float min, float max)
		{
			float t = value;
			return min * (1f - t) + max * t;
		}

		// An int in [min, max): the maximum is excluded; min when they are equal; (max, min] when min > max.
		public static int Range(int min, int max)
		{
			if (min < max) return (int)(min + (long)(NextUInt() % (ulong)((long)max - min)));
			if (min > max) return (int)(min - (long)(NextUInt() % (ulong)((long)min - max)));
			return min;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle), z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); }
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI);
				float r = (float)Math.Sqrt(value);
				return new Vector2(r * (float)Math.Cos(angle), r * (float)Math.Sin(angle));
			}
		}

		// A uniformly distributed rotation (Shoemake's method from three uniform numbers).
		public static Quaternion rotation
		{
			get
			{
				float u1 = value, u2 = Range(0f, 2f * Mathf.PI), u3 = Range(0f, 2f * Mathf.PI);
				float a = (float)Math.Sqrt(1f - u1), b = (float)Math.Sqrt(u1);
				return new Quaternion(a * (float)Math.Sin(u2), a * (float)Math.Cos(u2), b * (float)Math.Sin(u3), b * (float)Math.Cos(u3));
			}
		}

		public static Quaternion rotationUniform { get { return rotation; } }
	}
}
