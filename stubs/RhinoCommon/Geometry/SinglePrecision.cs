// Stand-in for the CAD host's geometry SDK: single precision points and vectors (Rhino.Geometry.Point3f, Vector3f, Point2f).
using System;

namespace Rhino.Geometry;

public partial struct Point3f : IEquatable<Point3f>
{
    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static Point3f Origin => new Point3f(0, 0, 0);
    public bool IsValid => RhinoMath.IsValidSingle(X) && RhinoMath.IsValidSingle(Y) && RhinoMath.IsValidSingle(Z);

    public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
    public static bool operator ==(Point3f a, Point3f b) => a.Equals(b);
    public static bool operator !=(Point3f a, Point3f b) => !a.Equals(b);

    public bool Equals(Point3f other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Point3f other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    public override string ToString() => GeometryText.Tuple(X, Y, Z);
}

public partial struct Vector3f : IEquatable<Vector3f>
{
    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static Vector3f Zero => new Vector3f(0, 0, 0);
    public double Length => Math.Sqrt((double)X * X + (double)Y * Y + (double)Z * Z);

    public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
    public static bool operator ==(Vector3f a, Vector3f b) => a.Equals(b);
    public static bool operator !=(Vector3f a, Vector3f b) => !a.Equals(b);

    public bool Equals(Vector3f other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Vector3f other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    public override string ToString() => GeometryText.Tuple(X, Y, Z);
}

public partial struct Point2f : IEquatable<Point2f>
{
    public Point2f(float x, float y) { X = x; Y = y; }

    public float X { get; set; }
    public float Y { get; set; }

    public static implicit operator Point2d(Point2f p) => new Point2d(p.X, p.Y);
    public static explicit operator Point2f(Point2d p) => new Point2f((float)p.X, (float)p.Y);
    public static bool operator ==(Point2f a, Point2f b) => a.Equals(b);
    public static bool operator !=(Point2f a, Point2f b) => !a.Equals(b);

    public bool Equals(Point2f other) => X.Equals(other.X) && Y.Equals(other.Y);
    public override bool Equals(object obj) => obj is Point2f other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
    public override string ToString() => GeometryText.Tuple(X, Y);
}
