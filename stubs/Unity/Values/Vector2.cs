// Stand-in for the Unity engine: Vector2, a 2D vector with real maths (screen and UI positions).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        // The engine converts a Vector3 implicitly (z is dropped).
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);

        public override bool Equals(object obj) => obj is Vector2 other && x.Equals(other.x) && y.Equals(other.y);
        public override int GetHashCode() => HashCode.Combine(x, y);
        public override string ToString() => $"({Mathf.Fmt(x)}, {Mathf.Fmt(y)})";
    }
}
