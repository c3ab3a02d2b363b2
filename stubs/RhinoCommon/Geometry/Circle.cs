// Stand-in for the CAD host's geometry SDK: a circle on a plane (Rhino.Geometry.Circle).
using System;

namespace Rhino.Geometry;

public partial struct Circle : IEquatable<Circle>
{
    public Circle(Plane plane, double radius) { Plane = plane; Radius = radius; }

    /// <summary>Circle through three points, in the order a, b, c (counter-clockwise about its normal); the seam is at a.</summary>
    public Circle(Point3d point1, Point3d point2, Point3d point3)
    {
        var ab = point2 - point1;
        var ac = point3 - point1;
        var n = Vector3d.CrossProduct(ab, ac);
        double nn = n * n;
        if (nn <= 0)
        {
            Plane = Plane.Unset;
            Radius = RhinoMath.UnsetValue;
            return;
        }
        var center = point1 + (ac.SquareLength * Vector3d.CrossProduct(n, ab) + ab.SquareLength * Vector3d.CrossProduct(ac, n)) / (2 * nn);
        var x = point1 - center;
        Plane = new Plane(center, x, Vector3d.CrossProduct(n, x));
        Radius = x.Length;
    }

    /// <summary>Circle through <paramref name="startPoint"/> with the given tangent there, and through <paramref name="pointOnCircle"/>.</summary>
    public Circle(Point3d startPoint, Vector3d tangentAtP, Point3d pointOnCircle)
    {
        var chord = pointOnCircle - startPoint;
        var n = Vector3d.CrossProduct(tangentAtP, chord);
        var toCenter = Vector3d.CrossProduct(n, tangentAtP);
        if (!toCenter.Unitize() || !tangentAtP.IsValid)
        {
            Plane = Plane.Unset;
            Radius = RhinoMath.UnsetValue;
            return;
        }
        double r = chord.SquareLength / (2 * (toCenter * chord));
        var center = startPoint + r * toCenter;
        Plane = new Plane(center, startPoint - center, tangentAtP);
        Radius = r;
    }

    public Plane Plane { get; set; }
    public double Radius { get; set; }

    public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);

    public Point3d Center { get => Plane.Origin; set { var p = Plane; p.Origin = value; Plane = p; } }
    public Vector3d Normal => Plane.ZAxis;
    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0;

    public bool ClosestParameter(Point3d testPoint, out double t)
    {
        Plane.ClosestParameter(testPoint, out var u, out var v);
        t = (u == 0 && v == 0) ? 0 : Math.Atan2(v, u);
        if (t < 0) t += 2 * Math.PI;
        return IsValid;
    }

    /// <summary>Applies a similarity transformation; false when the transformation would not keep a circle.</summary>
    public bool Transform(Transform xform)
    {
        var origin = xform * Plane.Origin;
        var x = xform * (Plane.Origin + Radius * Plane.XAxis) - origin;
        var y = xform * (Plane.Origin + Radius * Plane.YAxis) - origin;
        if (Math.Abs(x.Length - y.Length) > RhinoMath.SqrtEpsilon * Math.Max(1, x.Length) || Math.Abs(x * y) > RhinoMath.SqrtEpsilon * Math.Max(1, x.SquareLength))
            return false;
        Plane = new Plane(origin, x, y);
        Radius = x.Length;
        return true;
    }

    public bool Equals(Circle other) => Plane.Equals(other.Plane) && Radius.Equals(other.Radius);
    public override bool Equals(object obj) => obj is Circle other && Equals(other);
    public override int GetHashCode() => Plane.GetHashCode() ^ Radius.GetHashCode();

    /// <summary>Text form "Circle {center} {normal} r".</summary>
    public override string ToString() => $"Circle {Center} {Normal} {GeometryText.Num(Radius)}";

    /// <summary>Reads "Circle {center} {normal} r"; the plane's X axis is the one <c>new Plane(center, normal)</c> picks.</summary>
    public static bool TryParse(string text, out Circle value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Circle", out var items) || items.Count != 3) return false;
        if (!Point3d.TryParse(items[0], out var center) || !Vector3d.TryParse(items[1], out var normal) || !GeometryText.TryNum(items[2], out var r))
            return false;
        value = new Circle(new Plane(center, normal), r);
        return value.IsValid;
    }
}
