// Stand-in for the CAD host's geometry SDK: a line segment (Rhino.Geometry.Line).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial struct Line : IEquatable<Line>
{
    public Line(Point3d from, Point3d to) { From = from; To = to; }
    public Line(Point3d start, Vector3d span) { From = start; To = start + span; }

    public Point3d From { get; set; }
    public Point3d To { get; set; }

    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);

    public Vector3d Direction => To - From;
    public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
    public double Length { get => From.DistanceTo(To); set => To = From + UnitTangent * value; }
    public bool IsValid => From.IsValid && To.IsValid && From != To;
    public BoundingBox BoundingBox => new BoundingBox(new[] { From, To });

    /// <summary>Point at normalized parameter t (0 = From, 1 = To).</summary>
    public Point3d PointAt(double t) => From + t * Direction;

    /// <summary>Parameter of the closest point on the infinite line.</summary>
    public double ClosestParameter(Point3d point)
    {
        var d = Direction;
        double dd = d * d;
        return dd == 0 ? 0 : ((point - From) * d) / dd;
    }

    public Point3d ClosestPoint(Point3d point, bool limitToFiniteSegment)
    {
        double t = ClosestParameter(point);
        if (limitToFiniteSegment) t = Math.Max(0, Math.Min(1, t));
        return PointAt(t);
    }

    public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment) =>
        testPoint.DistanceTo(ClosestPoint(testPoint, limitToFiniteSegment));

    /// <summary>A plane that contains the line: origin at From, X along the line, normal as close to world Z as possible.</summary>
    public bool TryGetPlane(out Plane plane)
    {
        plane = Plane.Unset;
        var x = Direction;
        if (!x.Unitize()) return false;
        var normal = Vector3d.ZAxis - (Vector3d.ZAxis * x) * x;
        if (normal.IsTiny(RhinoMath.SqrtEpsilon)) normal.PerpendicularTo(x);
        plane = new Plane(From, x, Vector3d.CrossProduct(normal, x));
        return plane.IsValid;
    }

    public bool Transform(Transform xform)
    {
        From = xform * From;
        To = xform * To;
        return true;
    }

    /// <summary>Least squares line through the points, from the first to the last projected point.</summary>
    public static bool TryFitLineToPoints(IEnumerable<Point3d> points, out Line fitLine)
    {
        fitLine = Unset;
        var list = points?.Where(p => p.IsValid).ToList();
        if (list is null || list.Count < 2) return false;
        var center = GeometryText.PrincipalAxes(list, out var values, out var vectors);
        if (values[2] <= 0) return false;
        var direction = vectors[2];
        if ((list[list.Count - 1] - list[0]) * direction < 0) direction = -direction;
        double t0 = list.Min(p => (p - center) * direction);
        double t1 = list.Max(p => (p - center) * direction);
        fitLine = new Line(center + t0 * direction, center + t1 * direction);
        return true;
    }

    public bool Equals(Line other) => From.Equals(other.From) && To.Equals(other.To);
    public override bool Equals(object obj) => obj is Line other && Equals(other);
    public override int GetHashCode() => From.GetHashCode() ^ (To.GetHashCode() * 397);

    /// <summary>Text form "Line {from} {to}".</summary>
    public override string ToString() => $"Line {From} {To}";

    public static bool TryParse(string text, out Line value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Line", out var items) || items.Count != 2) return false;
        if (!Point3d.TryParse(items[0], out var a) || !Point3d.TryParse(items[1], out var b)) return false;
        value = new Line(a, b);
        return true;
    }
}
