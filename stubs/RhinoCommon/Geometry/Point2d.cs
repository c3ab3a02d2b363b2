// Stand-in for the CAD host's geometry SDK: a point and a vector in 2D (Rhino.Geometry.Point2d, Vector2d).
using System;

namespace Rhino.Geometry;

public partial struct Point2d : IEquatable<Point2d>
{
    public Point2d(double x, double y) { X = x; Y = y; }

    public double X { get; set; }
    public double Y { get; set; }

    public static Point2d Origin => new Point2d(0, 0);
    public static Point2d Unset => new Point2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public double DistanceTo(Point2d other) => (this - other).Length;

    public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
    public static Point2d operator +(Point2d p, Vector2d v) => new Point2d(p.X + v.X, p.Y + v.Y);
    public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    public static Point2d operator *(Point2d p, double t) => new Point2d(p.X * t, p.Y * t);
    public static Point2d operator *(double t, Point2d p) => p * t;

    public bool Equals(Point2d other) => X.Equals(other.X) && Y.Equals(other.Y);
    public override bool Equals(object obj) => obj is Point2d other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

    /// <summary>Text form "{x,y}".</summary>
    public override string ToString() => GeometryText.Tuple(X, Y);

    /// <summary>Reads "{x,y}", also without braces and with spaces.</summary>
    public static bool TryParse(string text, out Point2d value)
    {
        value = Unset;
        if (!GeometryText.TryTuple(text, 2, out var v)) return false;
        value = new Point2d(v[0], v[1]);
        return true;
    }
}

public partial struct Vector2d : IEquatable<Vector2d>
{
    public Vector2d(double x, double y) { X = x; Y = y; }

    public double X { get; set; }
    public double Y { get; set; }

    public static Vector2d Unset => new Vector2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);

    public double Length => Math.Sqrt(X * X + Y * Y);

    public static Vector2d operator *(Vector2d v, double t) => new Vector2d(v.X * t, v.Y * t);

    public bool Equals(Vector2d other) => X.Equals(other.X) && Y.Equals(other.Y);
    public override bool Equals(object obj) => obj is Vector2d other && Equals(other);
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

    /// <summary>Text form "{x,y}".</summary>
    public override string ToString() => GeometryText.Tuple(X, Y);

    public static bool TryParse(string text, out Vector2d value)
    {
        value = Unset;
        if (!GeometryText.TryTuple(text, 2, out var v)) return false;
        value = new Vector2d(v[0], v[1]);
        return true;
    }
}
