// Stand-in for the Unity engine: Mathf, float maths helpers.
using System;
using System.Globalization;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);

        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        /// <summary>Rounds halves to even, as the engine does.</summary>
        public static float Round(float f) => (float)Math.Round(f);

        // Two decimals, invariant culture: how the engine prints vector components.
        internal static string Fmt(float f) => f.ToString("F2", CultureInfo.InvariantCulture);
    }
}
