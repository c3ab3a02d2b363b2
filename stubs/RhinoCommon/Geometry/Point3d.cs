// Stand-in for the CAD host's geometry SDK: a point in 3D (Rhino.Geometry.Point3d).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry;

public partial struct Point3d : IEquatable<Point3d>
{
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Point3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }

    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }

    public static Point3d Origin => new Point3d(0, 0, 0);
    public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);

    public double DistanceTo(Point3d other) => (this - other).Length;
    public double DistanceToSquared(Point3d other) => (this - other).SquareLength;

    public void Transform(Transform xform) => this = xform * this;

    public bool EpsilonEquals(Point3d other, double epsilon) =>
        Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;

    public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator +(Point3d p, Vector3d v) => new Point3d(p.X + v.X, p.Y + v.Y, p.Z + v.Z);
    public static Point3d operator -(Point3d p, Vector3d v) => new Point3d(p.X - v.X, p.Y - v.Y, p.Z - v.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
    public static Point3d operator *(double t, Point3d p) => p * t;
    public static Point3d operator /(Point3d p, double t) => new Point3d(p.X / t, p.Y / t, p.Z / t);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);

    public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
    public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);

    public bool Equals(Point3d other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Point3d other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);

    /// <summary>Text form "{x,y,z}".</summary>
    public override string ToString() => GeometryText.Tuple(X, Y, Z);

    /// <summary>Reads "{x,y,z}", also without braces and with spaces.</summary>
    public static bool TryParse(string text, out Point3d value)
    {
        value = Unset;
        if (!GeometryText.TryTuple(text, 3, out var v)) return false;
        value = new Point3d(v[0], v[1], v[2]);
        return true;
    }

    internal static Point3d Centroid(IEnumerable<Point3d> points)
    {
        var sum = Origin;
        int count = 0;
        foreach (var p in points) { sum += p; count++; }
        return count == 0 ? Unset : sum / count;
    }
}
