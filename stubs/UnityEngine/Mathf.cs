// Stand-in for UnityEngine's Mathf and Random (Unity engine, not available here): float math helpers with
// Unity's semantics (Lerp clamps t, RoundToInt rounds half to even, Random.Range int excludes max).
using System;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180.0);
		public const float Rad2Deg = (float)(180.0 / Math.PI);
		public const float Infinity = float.PositiveInfinity;

		public static float Abs(float f) { return Math.Abs(f); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return v < 0f ? 0f : v > 1f ? 1f : v; }
		public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float InverseLerp(float a, float b, float v) { return a != b ? Clamp01((v - a) / (b - a)) : 0f; }
		public static float Repeat(float t, float length) { return Clamp(t - (float)Math.Floor(t / length) * length, 0f, length); }
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		/// <summary>
		/// Each Host.Resetting event swaps in a new System.Random, so the numbers drawn start over
		/// on a fresh generator. Unity's Random has no such reset hook.
		/// </summary>
		static Random() { Host.Resetting += () => { rng = new System.Random(); }; }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
	}
}
