// Unity engine stand-in: Random, written from Unity's public API (xorshift128, fixed default seed so runs repeat).
using System;

namespace UnityEngine
{
	public static class Random
	{
		[Serializable]
		public struct State
		{
			internal uint s0;
			internal uint s1;
			internal uint s2;
			internal uint s3;
		}

		const int DefaultSeed = 0x1234567;

		static State s_State;
		static int s_Seed;

		static Random()
		{
			// Unity seeds its generator from an arbitrary value such as the clock at startup, so
			// its sequence differs between runs; here every run starts from the same fixed seed.
			InitState(DefaultSeed);
		}

		internal static void Reset()
		{
			InitState(DefaultSeed);
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_State.s0 = (uint)seed;
			s_State.s1 = s_State.s0 * 1812433253u + 1u;
			s_State.s2 = s_State.s1 * 1812433253u + 1u;
			s_State.s3 = s_State.s2 * 1812433253u + 1u;
		}

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static State state
		{
			get { return s_State; }
			set { s_State = value; }
		}

		static uint NextUInt()
		{
			uint t = s_State.s0 ^ (s_State.s0 << 11);
			s_State.s0 = s_State.s1;
			s_State.s1 = s_State.s2;
			s_State.s2 = s_State.s3;
			s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
			return s_State.s3;
		}

		public static float value
		{
			get { return (NextUInt() & 0x7FFFFFu) * (1f / 8388607f); }
		}

		public static float Range(float minInclusive, float maxInclusive)
		{
			float t = value;
			return minInclusive * (1f - t) + maxInclusive * t;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
				return (int)(minInclusive + (long)(NextUInt() % (uint)((long)maxExclusive - minInclusive)));
			if (minInclusive > maxExclusive)
				return (int)(minInclusive - (long)(NextUInt() % (uint)((long)minInclusive - maxExclusive)));
			return minInclusive;
		}

		public static Quaternion rotation
		{
			get
			{
				float u1 = value;
				float u2 = value * Mathf.PI * 2f;
				float u3 = value * Mathf.PI * 2f;
				float a = Mathf.Sqrt(1f - u1);
				float b = Mathf.Sqrt(u1);
				Quaternion q = new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
				if (q.w < 0f)
					q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
				return q;
			}
		}

		public static Color ColorHSV() { return ColorHSV(0f, 1f, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax) { return ColorHSV(hueMin, hueMax, 0f, 1f, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, 0f, 1f, 1f, 1f); }
		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax) { return ColorHSV(hueMin, hueMax, saturationMin, saturationMax, valueMin, valueMax, 1f, 1f); }

		public static Color ColorHSV(float hueMin, float hueMax, float saturationMin, float saturationMax, float valueMin, float valueMax, float alphaMin, float alphaMax)
		{
			float h = Mathf.Lerp(hueMin, hueMax, value);
			float s = Mathf.Lerp(saturationMin, saturationMax, value);
			float v = Mathf.Lerp(valueMin, valueMax, value);
			Color c = Color.HSVToRGB(h, s, v, true);
			c.a = Mathf.Lerp(alphaMin, alphaMax, value);
			return c;
		}
	}
}
