// A plain stand-in for the Unity engine, written from what the scripts call: vectors, rotations, colours and maths.
using System;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y) : this(x, y, 0f) { }
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);
    public static Vector3 forward => new Vector3(0f, 0f, 1f);

    public float magnitude => (float)Math.Sqrt(Dot(this, this));
    public Vector3 normalized => magnitude < 1e-5f ? zero : this / magnitude;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => Dot(a - b, a - b) < 1e-10f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
    public override bool Equals(object other) => other is Vector3 v && this == v;
    /// <summary>
    /// Always 0 here, so every Vector3 key in a hash set or dictionary shares one bucket; Unity
    /// hashes the components.
    /// </summary>
    public override int GetHashCode() => 0;

    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;

    internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

    public static float Angle(Vector3 from, Vector3 to)
    {
        float lengths = from.magnitude * to.magnitude;
        return lengths == 0f ? 0f : (float)(Math.Acos(Math.Clamp(Dot(from, to) / lengths, -1f, 1f)) * Mathf.Rad2Deg);
    }

    public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

    static Quaternion About(float degrees, Vector3 axis)
    {
        double half = degrees / Mathf.Rad2Deg / 2;
        Vector3 v = axis * (float)Math.Sin(half);
        return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
    }

    // Turns about z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) =>
        About(y, Vector3.up) * About(x, new Vector3(1f, 0f, 0f)) * About(z, Vector3.forward);

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    // Read back from the rotation matrix of Euler's order; each angle in [0, 360).
    public Vector3 eulerAngles => new Vector3(
        Degrees(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
        Degrees(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
        Degrees(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

    static float Degrees(double radians) => ((float)(radians * Mathf.Rad2Deg) % 360f + 360f) % 360f;

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
        a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 axis = new Vector3(q.x, q.y, q.z);
        Vector3 t = Vector3.Cross(axis, v) * 2f;
        return v + t * q.w + Vector3.Cross(axis, t);
    }
}

public static class Mathf
{
    public const float Rad2Deg = (float)(180 / Math.PI);

    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Max(float a, float b) => Math.Max(a, b);

    // A critically damped spring toward the target taken the shortest way round, solved exactly over one step.
    public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime)
    {
        // Unity's SmoothDampAngle approximates the exponential with a polynomial and clamps to a
        // maximum speed and against overshooting the target; this one has neither the clamp nor
        // the guard.
        float goal = current + ((target - current) % 360f + 540f) % 360f - 180f;
        float omega = 2f / smoothTime, dt = Time.deltaTime, offset = current - goal;
        float decay = (float)Math.Exp(-omega * dt), k = currentVelocity + omega * offset;
        currentVelocity = (currentVelocity - omega * k * dt) * decay;
        return goal + (offset + k * dt) * decay;
    }
}

public static class Random
{
    static readonly System.Random generator = new System.Random();

    public static int Range(int min, int max) => generator.Next(min, max);
}

public struct Color
{
    public float r, g, b, a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

    public static Color black => new Color(0f, 0f, 0f, 1f);
    public static Color white => new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Prints three components to two places without alpha; Unity's Color prints all four as RGBA.
    /// </summary>
    public override string ToString() => $"({r:F2}, {g:F2}, {b:F2})";
}
