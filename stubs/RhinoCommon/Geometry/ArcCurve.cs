// Stand-in for the CAD host's geometry SDK: an arc or circle as a curve (Rhino.Geometry.ArcCurve).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry;

public partial class ArcCurve : Curve
{
    /// <summary>The domain is the arc's angle interval in radians.</summary>
    public ArcCurve(Arc arc) : base(arc.AngleDomain) { Arc = arc; }
    public ArcCurve(Circle circle) : this(new Arc(circle, 2 * Math.PI)) { }

    public Arc Arc { get; set; }
    public double Radius => Arc.Radius;
    public bool IsCompleteCircle => Arc.IsCircle;

    internal override Interval NaturalDomain => new Interval(0, 1);
    internal override Point3d NaturalPointAt(double s) => Arc.PointAt(Arc.StartAngle + s * Arc.Angle);
    internal override IEnumerable<Point3d> DefiningPoints => new[] { Arc.StartPoint, Arc.MidPoint, Arc.EndPoint, Arc.Center };

    internal override void NaturalDerivatives(double s, out Vector3d d1, out Vector3d d2)
    {
        double a = Arc.StartAngle + s * Arc.Angle, k = Arc.Angle;
        var x = Arc.Plane.XAxis;
        var y = Arc.Plane.YAxis;
        d1 = k * Arc.Radius * (-Math.Sin(a) * x + Math.Cos(a) * y);
        d2 = -k * k * Arc.Radius * (Math.Cos(a) * x + Math.Sin(a) * y);
    }

    internal override bool TransformCurve(Transform xform)
    {
        var arc = Arc;
        if (!arc.Transform(xform)) return false;
        Arc = arc;
        return true;
    }

    public override bool IsValid => Arc.IsValid && Domain.IsIncreasing;
    public override bool IsClosed => Arc.IsCircle;
    public override double GetLength() => Arc.Length;

    public override bool ClosestPoint(Point3d testPoint, out double t)
    {
        t = FromNatural((Arc.ClosestParameter(testPoint) - Arc.StartAngle) / Arc.Angle);
        return IsValid;
    }

    public override bool TryGetPlane(out Plane plane, double tolerance)
    {
        plane = Arc.Plane;
        return plane.IsValid;
    }

    public override bool TryGetArc(out Arc arc, double tolerance)
    {
        arc = Arc;
        return arc.IsValid;
    }

    public override bool TryGetEllipse(out Ellipse ellipse, double tolerance)
    {
        ellipse = new Ellipse(Arc.Plane, Arc.Radius, Arc.Radius);
        return IsClosed && ellipse.IsValid;
    }

    public override NurbsCurve ToNurbsCurve()
    {
        var curve = Arc.ToNurbsCurve();
        curve.Domain = Domain;
        return curve;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => Arc.BoundingBox;

    /// <summary>Text form "Circle {center} {normal} r" when closed, else "Arc {start} {mid} {end}".</summary>
    public override string ToString() => IsClosed ? new Circle(Arc.Plane, Arc.Radius).ToString() : Arc.ToString();
}
