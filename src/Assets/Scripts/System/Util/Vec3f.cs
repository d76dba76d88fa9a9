using System;
using UnityEngine;

// a Vector3 with a fixed layout, saved and sent byte for byte
public struct Vec3f : IEquatable<Vec3f>
{
    public float x;
    public float y;
    public float z;

    public Vec3f(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static implicit operator Vector3(Vec3f v) => new Vector3(v.x, v.y, v.z);
    public static implicit operator Vec3f(Vector3 v) => new Vec3f(v.x, v.y, v.z);

    // only mixed overloads: a Vec3f-Vec3f overload would make calls through Vector3 ambiguous
    public static Vector3 operator -(Vec3f a, Vector3 b) => (Vector3)a - b;
    public static bool operator ==(Vec3f a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
    public static bool operator !=(Vec3f a, Vector3 b) => !(a == b);

    public bool Equals(Vec3f o) => x == o.x && y == o.y && z == o.z;
    public override bool Equals(object obj) => obj is Vec3f o && Equals(o);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => $"({x}, {y}, {z})";
}
