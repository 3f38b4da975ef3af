// Stand-in for the Unity engine, not the engine: vectors, Mathf and Random, by System.Numerics and System.Random.
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
        public static implicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N.Vector3)a + (N.Vector3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N.Vector3)a - (N.Vector3)b;
        public static Vector3 operator *(Vector3 a, float d) => (N.Vector3)a * d;
        public static Vector3 ClampMagnitude(Vector3 vector, float maxLength)
        {
            float length = ((N.Vector3)vector).Length();
            return length > maxLength ? vector * (maxLength / length) : vector;
        }
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        internal N.Quaternion q;
        public static Quaternion identity => N.Quaternion.Identity;
        public static implicit operator N.Quaternion(Quaternion r) => r.q;
        public static implicit operator Quaternion(N.Quaternion q) => new Quaternion { q = q };
    }

    public static class Mathf
    {
        public const float PI = System.MathF.PI;
        public static float Pow(float f, float p) => System.MathF.Pow(f, p);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// Lies in [0, 1) here and is never 1, while Unity's Random.value can return 1.
        /// </summary>
        public static float value => random.NextSingle();
    }
}
