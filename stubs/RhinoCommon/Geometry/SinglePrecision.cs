// Stand-in for the CAD host's geometry SDK: single precision points and vectors (Rhino.Geometry.Point3f, Vector3f, Point2f).
using System;

namespace Rhino.Geometry;

public partial struct Point3f : IEquatable<Point3f>
{
    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }

    public float X { get; set; }
    public float Y { get; set; }
    public float Z { get; set; }

    public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);

    public bool Equals(Point3f other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
    public override bool Equals(object obj) => obj is Point3f other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    public override string ToString() => GeometryText.Tuple(X, Y, Z);
}
