// Stand-in for the Unity engine's math types (vectors, z-only quaternion, Mathf, Random, Color, Ray, Plane): just enough for the game's scripts to run here.
using System;

namespace UnityEngine;

// == is approximate as in Unity; Equals and GetHashCode are exact (dictionary keys).
public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    public float magnitude => MathF.Sqrt(x * x + y * y);
    public static float Distance(Vector2 a, Vector2 b) => (a - b).magnitude;
    public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new(a.x - b.x, a.y - b.y);
    public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    public static bool operator ==(Vector2 a, Vector2 b) => ((Vector3)(a - b)).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
    public static implicit operator Vector3(Vector2 v) => new(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
    public override bool Equals(object o) => o is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => FormattableString.Invariant($"({x}, {y})");
}

public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y) : this(x, y, 0) { }
    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
    public static Vector3 zero => new(0, 0, 0);
    public static Vector3 one => new(1, 1, 1);
    public static Vector3 forward => new(0, 0, 1);
    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => MathF.Sqrt(sqrMagnitude);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
    public void Normalize() => this = normalized;
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object o) => o is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => FormattableString.Invariant($"({x}, {y}, {z})");
}

// Only a rotation about z, in degrees; positive turns counter-clockwise.
public struct Quaternion {
    readonly float deg;
    Quaternion(float deg) => this.deg = deg;
    public static Quaternion identity => new(0);
    /// <summary>
    /// x and y are ignored, so only the z turn is kept, whereas Unity would also rotate about the
    /// other two axes.
    /// </summary>
    public static Quaternion Euler(float x, float y, float z) => new(z);
    public Vector3 eulerAngles { get { var a = (deg % 360 + 360) % 360; return new(0, 0, a >= 360 ? 0 : a); } }
    public static Quaternion Inverse(Quaternion rotation) => new(-rotation.deg);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.deg + b.deg);
    public static Vector3 operator *(Quaternion q, Vector3 v) {
        double r = q.deg * Math.PI / 180, c = Snap(Math.Cos(r)), s = Snap(Math.Sin(r));
        return new((float)(v.x * c - v.y * s), (float)(v.x * s + v.y * c), v.z);
    }
    static double Snap(double v) => Math.Abs(v) < 1e-9 ? 0 : v;
}

public static class Mathf {
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Abs(float f) => Math.Abs(f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random {
    static System.Random r = new();
    /// <summary>
    /// A seed gives System.Random's sequence, not the numbers Unity would produce for the same
    /// seed.
    /// </summary>
    public static void InitState(int seed) => r = new(seed);
    public static int Range(int min, int max) => min < max ? r.Next(min, max) : min;
    public static float Range(float min, float max) => min + (max - min) * (r.Next(0x1000001) / (float)0x1000000);
}

public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b) : this(r, g, b, 1) { }
    public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);
    public static Color white => new(1, 1, 1);
}

public struct Ray {
    public Vector3 origin, direction;
    public Ray(Vector3 origin, Vector3 direction) => (this.origin, this.direction) = (origin, direction.normalized);
    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct Plane {
    readonly Vector3 normal;
    readonly float distance;
    public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
    public bool Raycast(Ray ray, out float enter) {
        float v = Vector3.Dot(ray.direction, normal);
        enter = Math.Abs(v) < 1e-6f ? 0 : (-Vector3.Dot(ray.origin, normal) - distance) / v;
        return enter > 0;
    }
}
