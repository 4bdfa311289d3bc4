// Stand-in for Unity: vectors, rotations, colours and the random and rounding helpers.
using System;

namespace UnityEngine {
    public struct Vector3 {
        public float x, y, z;
        public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        /// <summary>
        /// Any index other than 0 or 1 gives z here, where Unity throws outside 0 to 2.
        /// </summary>
        public float this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }
        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static bool operator == (Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
        public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals (object o) { return o is Vector3 v && this == v; }
        public override int GetHashCode () { return HashCode.Combine(x, y, z); }

        public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta) {
            float d = (target - current).magnitude;
            return d <= maxDistanceDelta ? target : current + (target - current) * (maxDistanceDelta / d);
        }
    }

    public struct Quaternion {
        public float x, y, z, w;
        public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
        public static Quaternion Inverse (Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }
        static float Dot (Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

        public static Quaternion Euler (float x, float y, float z) { return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z); }

        static Quaternion Axis (float ax, float ay, float az, float degrees) {
            float s = (float)Math.Sin(degrees * Math.PI / 360);
            return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(degrees * Math.PI / 360));
        }

        public static Quaternion Slerp (Quaternion a, Quaternion b, float t) {
            t = Math.Clamp(t, 0, 1);
            float sign = Dot(a, b) < 0 ? -1 : 1;
            double angle = Math.Acos(Math.Min(1, sign * Dot(a, b))), sin = Math.Sin(angle);
            float wa = sin < 1e-6 ? 1 - t : (float)(Math.Sin((1 - t) * angle) / sin), wb = sin < 1e-6 ? t : (float)(Math.Sin(t * angle) / sin);
            return new Quaternion(sign * wa * a.x + wb * b.x, sign * wa * a.y + wb * b.y, sign * wa * a.z + wb * b.z, sign * wa * a.w + wb * b.w);
        }

        public static Quaternion operator * (Quaternion a, Quaternion b) {
            return new Quaternion(a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator * (Quaternion q, Vector3 v) {
            float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
            return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
        }

        public static bool operator == (Quaternion a, Quaternion b) { return Dot(a, b) > 1 - 1e-6f; }
        public static bool operator != (Quaternion a, Quaternion b) { return !(a == b); }
        public override bool Equals (object o) { return o is Quaternion q && this == q; }
        public override int GetHashCode () { return HashCode.Combine(x, y, z, w); }
    }

    public struct Color {
        public float r, g, b, a;
        public Color (float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color grey { get { return new Color(0.5f, 0.5f, 0.5f); } }
        public static Color operator + (Color x, Color y) { return new Color(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a); }
    }

    public struct LayerMask {
        public int value;
        public static implicit operator int (LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask (int value) { return new LayerMask { value = value }; }
    }

    public static class Mathf {
        public const float Infinity = float.PositiveInfinity;
        public static int RoundToInt (float f) { return (int)Math.Round(f); }
    }

    public static class Random {
        static System.Random random = new System.Random();
        public static int Range (int min, int max) { return min < max ? random.Next(min, max) : min; }
        /// <summary>
        /// Unity's float Range can return max, but this one cannot, since NextDouble stays below 1.
        /// </summary>
        public static float Range (float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }
}
