// Engine stand-in: UnityEngine.Mathf.
using M = System.MathF;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = M.PI;
		public const float Deg2Rad = M.PI / 180f;
		public const float Rad2Deg = 180f / M.PI;
		public static float Abs(float f) => M.Abs(f);
		public static int Abs(int i) => System.Math.Abs(i);
		public static float Sin(float f) => M.Sin(f);
		public static float Cos(float f) => M.Cos(f);
		public static float Tan(float f) => M.Tan(f);
		public static float Asin(float f) => M.Asin(f);
		public static float Acos(float f) => M.Acos(f);
		public static float Atan2(float y, float x) => M.Atan2(y, x);
		public static float Sqrt(float f) => M.Sqrt(f);
		public static float Floor(float f) => M.Floor(f);
		public static float Ceil(float f) => M.Ceiling(f);
		public static float Round(float f) => M.Round(f);
		public static int FloorToInt(float f) => (int)M.Floor(f);
		public static int CeilToInt(float f) => (int)M.Ceiling(f);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp(float from, float to, float t) => from + (to - from) * Clamp01(t);
	}
}
