// Stand-in for the CAD host's geometry SDK: a circular arc (Rhino.Geometry.Arc).
using System;
using System.Collections.Generic;

namespace Rhino.Geometry;

public partial struct Arc : IEquatable<Arc>
{
    public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0, angleRadians)) { }
    public Arc(Circle circle, Interval angleIntervalRadians)
    {
        Plane = circle.Plane;
        Radius = circle.Radius;
        AngleDomain = angleIntervalRadians;
    }

    /// <summary>Arc from <paramref name="startPoint"/> through <paramref name="pointOnInterior"/> to <paramref name="endPoint"/>.</summary>
    public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
    {
        var circle = new Circle(startPoint, pointOnInterior, endPoint);
        Plane = circle.Plane;
        Radius = circle.Radius;
        AngleDomain = Interval.Unset;
        if (!circle.IsValid) return;
        circle.ClosestParameter(endPoint, out var angle);
        AngleDomain = new Interval(0, angle == 0 ? 2 * Math.PI : angle);
    }

    public Plane Plane { get; set; }
    public double Radius { get; set; }
    /// <summary>Angles in radians, measured from the plane's X axis.</summary>
    public Interval AngleDomain { get; set; }

    public static Arc Unset => new Arc(Circle.Unset, Interval.Unset);

    public double StartAngle => AngleDomain.T0;
    public double EndAngle => AngleDomain.T1;
    public double Angle => AngleDomain.Length;
    public Point3d Center => Plane.Origin;
    public Vector3d Normal => Plane.ZAxis;
    public double Length => Math.Abs(Angle * Radius);
    public bool IsCircle => Math.Abs(Math.Abs(Angle) - 2 * Math.PI) <= RhinoMath.ZeroTolerance;
    public bool IsValid => Plane.IsValid && RhinoMath.IsValidDouble(Radius) && Radius > 0 && AngleDomain.IsIncreasing && Angle <= 2 * Math.PI + RhinoMath.ZeroTolerance;

    public Point3d StartPoint => PointAt(StartAngle);
    public Point3d MidPoint => PointAt(AngleDomain.Mid);
    public Point3d EndPoint => PointAt(EndAngle);

    /// <summary>Point at angle t (radians).</summary>
    public Point3d PointAt(double t) => Plane.PointAt(Radius * Math.Cos(t), Radius * Math.Sin(t));

    /// <summary>Angle of the closest point, within the angle domain.</summary>
    public double ClosestParameter(Point3d testPoint)
    {
        Plane.ClosestParameter(testPoint, out var u, out var v);
        double a = Math.Atan2(v, u);
        while (a < StartAngle) a += 2 * Math.PI;
        while (a - 2 * Math.PI >= StartAngle) a -= 2 * Math.PI;
        if (a <= EndAngle) return a;
        // Outside the arc: the nearer end wins.
        return PointAt(StartAngle).DistanceTo(testPoint) <= PointAt(EndAngle).DistanceTo(testPoint) ? StartAngle : EndAngle;
    }

    public Point3d ClosestPoint(Point3d testPoint) => PointAt(ClosestParameter(testPoint));

    public BoundingBox BoundingBox
    {
        get
        {
            var points = new List<Point3d> { StartPoint, EndPoint };
            var axes = new[] { Plane.XAxis, Plane.YAxis };
            for (int i = 0; i < 3; i++)
            {
                double x = i == 0 ? axes[0].X : i == 1 ? axes[0].Y : axes[0].Z;
                double y = i == 0 ? axes[1].X : i == 1 ? axes[1].Y : axes[1].Z;
                double extreme = Math.Atan2(y, x);
                for (int k = -4; k <= 4; k++)
                {
                    double a = extreme + k * Math.PI;
                    if (a > StartAngle && a < EndAngle) points.Add(PointAt(a));
                }
            }
            return new BoundingBox(points);
        }
    }

    public bool Transform(Transform xform)
    {
        var circle = new Circle(Plane, Radius);
        if (!circle.Transform(xform)) return false;
        Plane = circle.Plane;
        Radius = circle.Radius;
        return true;
    }

    /// <summary>Exact rational quadratic form, one span per quarter turn or less.</summary>
    public NurbsCurve ToNurbsCurve()
    {
        int spans = Math.Max(1, (int)Math.Ceiling(Math.Abs(Angle) / (Math.PI / 2) - 1e-9));
        double step = Angle / spans;
        double w = Math.Cos(step / 2);
        var points = new List<ControlPoint>();
        var knots = new List<double> { 0, 0, 0 };
        for (int i = 0; i < spans; i++)
        {
            double a0 = StartAngle + i * step;
            if (i == 0) points.Add(new ControlPoint(PointAt(a0)));
            var mid = Plane.PointAt(Radius * Math.Cos(a0 + step / 2) / w, Radius * Math.Sin(a0 + step / 2) / w);
            points.Add(new ControlPoint(mid, w));
            points.Add(new ControlPoint(PointAt(a0 + step)));
            double k = (double)(i + 1) / spans * Length;
            if (i < spans - 1) { knots.Add(k); knots.Add(k); }
        }
        knots.AddRange(new[] { Length, Length, Length });
        return new NurbsCurve(2, points, knots);
    }

    public static bool operator ==(Arc a, Arc b) => a.Equals(b);
    public static bool operator !=(Arc a, Arc b) => !a.Equals(b);

    public bool Equals(Arc other) => Plane.Equals(other.Plane) && Radius.Equals(other.Radius) && AngleDomain.Equals(other.AngleDomain);
    public override bool Equals(object obj) => obj is Arc other && Equals(other);
    public override int GetHashCode() => Plane.GetHashCode() ^ Radius.GetHashCode() ^ (AngleDomain.GetHashCode() * 397);

    /// <summary>Text form "Arc {start} {mid} {end}".</summary>
    public override string ToString() => $"Arc {StartPoint} {MidPoint} {EndPoint}";

    public static bool TryParse(string text, out Arc value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Arc", out var items) || items.Count != 3) return false;
        if (!Point3d.TryParse(items[0], out var a) || !Point3d.TryParse(items[1], out var b) || !Point3d.TryParse(items[2], out var c))
            return false;
        value = new Arc(a, b, c);
        return value.IsValid;
    }
}
