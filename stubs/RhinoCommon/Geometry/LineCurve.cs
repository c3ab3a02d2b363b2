// Stand-in for the CAD host's geometry SDK: a line segment as a curve (Rhino.Geometry.LineCurve).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry;

public partial class LineCurve : Curve
{
    public LineCurve(Line line) : base(DefaultDomain(line)) { Line = line; }

    // One unit of parameter per unit of length.
    static Interval DefaultDomain(Line line) => line.Length > 0 ? new Interval(0, line.Length) : new Interval(0, 1);

    public Line Line { get; set; }

    internal override Interval NaturalDomain => new Interval(0, 1);
    internal override Point3d NaturalPointAt(double s) => Line.PointAt(s);
    internal override IEnumerable<Point3d> DefiningPoints => new[] { Line.From, Line.To };

    internal override void NaturalDerivatives(double s, out Vector3d d1, out Vector3d d2)
    {
        d1 = Line.Direction;
        d2 = Vector3d.Zero;
    }

    internal override bool TransformCurve(Transform xform)
    {
        var line = Line;
        line.Transform(xform);
        Line = line;
        return true;
    }

    public override bool IsClosed => false;
    public override double GetLength() => Line.Length;

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
        t = FromNatural(Math.Max(0, Math.Min(1, Line.ClosestParameter(testPoint))));
        return IsValid;
    }

    public override bool TryGetPolyline(out Polyline polyline)
    {
        polyline = new Polyline { Line.From, Line.To };
        return true;
    }

    public override bool TryGetArc(out Arc arc, double tolerance) { arc = Arc.Unset; return false; }
    public override bool TryGetEllipse(out Ellipse ellipse, double tolerance) { ellipse = default; return false; }
    public override Polyline ToPolyline(double tolerance, double angleTolerance, double minimumEdgeLength, double maximumEdgeLength) =>
        maximumEdgeLength > 0 ? base.ToPolyline(tolerance, angleTolerance, minimumEdgeLength, maximumEdgeLength) : new Polyline { Line.From, Line.To };

    public override NurbsCurve ToNurbsCurve()
    {
        var curve = new NurbsCurve(1, new[] { Line.From, Line.To });
        curve.Domain = Domain;
        return curve;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => Line.BoundingBox;

    /// <summary>Text form "Line {from} {to}".</summary>
    public override string ToString() => Line.ToString();
}
