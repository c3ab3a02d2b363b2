// Stand-in for the CAD host's geometry SDK: a polyline as a curve (Rhino.Geometry.PolylineCurve).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial class PolylineCurve : Curve
{
    Polyline points;

    public PolylineCurve() : this(Enumerable.Empty<Point3d>()) { }

    /// <summary>Parameter i is at point i, so the domain is [0, count - 1].</summary>
    public PolylineCurve(IEnumerable<Point3d> points) : base(new Interval(0, Math.Max(1, (points?.Count() ?? 0) - 1)))
    {
        this.points = new Polyline(points ?? Enumerable.Empty<Point3d>());
    }

    internal override Interval NaturalDomain => new Interval(0, Math.Max(1, points.Count - 1));
    internal override Point3d NaturalPointAt(double s) => points.PointAt(s);
    internal override IEnumerable<Point3d> DefiningPoints => points;

    internal override void NaturalDerivatives(double s, out Vector3d d1, out Vector3d d2)
    {
        int i = Math.Max(0, Math.Min(points.Count - 2, (int)Math.Floor(s)));
        d1 = points.Count < 2 ? Vector3d.Zero : points[i + 1] - points[i];
        d2 = Vector3d.Zero;
    }

    internal override bool TransformCurve(Transform xform) => points.Transform(xform);

    public override bool IsValid => points.Count >= 2 && base.IsValid;
    public override bool IsClosed => points.IsClosed;
    public override double GetLength() => points.Length;

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
        t = FromNatural(points.ClosestParameter(testPoint));
        return IsValid;
    }

    public override bool TryGetPolyline(out Polyline polyline)
    {
        polyline = new Polyline(points);
        return true;
    }

    public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc.Unset; return false; }
    public override bool TryGetEllipse(out Ellipse ellipse, double tolerance) { ellipse = default; return false; }
    public override Polyline ToPolyline(double tolerance, double angleTolerance, double minimumEdgeLength, double maximumEdgeLength) =>
        maximumEdgeLength > 0 ? base.ToPolyline(tolerance, angleTolerance, minimumEdgeLength, maximumEdgeLength) : new Polyline(points);

    public override Curve[] DuplicateSegments() => points.GetSegments().Select(line => (Curve)new LineCurve(line)).ToArray();

    public override NurbsCurve ToNurbsCurve()
    {
        var curve = new NurbsCurve(1, points);
        curve.Domain = Domain;
        return curve;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => points.BoundingBox;

    public override GeometryBase Duplicate()
    {
        var copy = (PolylineCurve)base.Duplicate();
        copy.points = new Polyline(points);
        return copy;
    }

    /// <summary>Text form "Polyline {p0} {p1} ...".</summary>
    public override string ToString() => points.ToString();
}
