// Stand-in for the CAD host's geometry SDK: an oriented plane (Rhino.Geometry.Plane).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry;

public partial struct Plane : IEquatable<Plane>
{
    /// <summary>Plane through <paramref name="origin"/> with the given normal; the X axis is picked from the normal.</summary>
    public Plane(Point3d origin, Vector3d normal)
    {
        var x = Vector3d.Zero;
        x.PerpendicularTo(normal);
        this = new Plane(origin, x, Vector3d.CrossProduct(normal, x));
    }

    /// <summary>Plane with X along <paramref name="xDirection"/> and Y in the plane of both directions, towards <paramref name="yDirection"/>.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
        Origin = origin;
        var z = Vector3d.CrossProduct(xDirection, yDirection);
        if (!xDirection.Unitize() || !z.Unitize())
        {
            XAxis = YAxis = ZAxis = Vector3d.Unset;
            return;
        }
        XAxis = xDirection;
        YAxis = Vector3d.CrossProduct(z, xDirection);
        ZAxis = Vector3d.CrossProduct(XAxis, YAxis);
    }

    public Point3d Origin { get; set; }
    public Vector3d XAxis { get; set; }
    public Vector3d YAxis { get; set; }
    public Vector3d ZAxis { get; set; }
    public Vector3d Normal => ZAxis;

    public static Plane WorldXY => new Plane { Origin = Point3d.Origin, XAxis = Vector3d.XAxis, YAxis = Vector3d.YAxis, ZAxis = Vector3d.ZAxis };
    public static Plane Unset => new Plane { Origin = Point3d.Unset, XAxis = Vector3d.Unset, YAxis = Vector3d.Unset, ZAxis = Vector3d.Unset };

    /// <summary>Valid when the origin is set and the axes are a right-handed orthonormal frame.</summary>
    public bool IsValid
    {
        get
        {
            if (!Origin.IsValid || !XAxis.IsValid || !YAxis.IsValid || !ZAxis.IsValid) return false;
            const double tol = RhinoMath.SqrtEpsilon;
            return XAxis.IsUnitVector && YAxis.IsUnitVector && ZAxis.IsUnitVector &&
                   Math.Abs(XAxis * YAxis) <= tol && Math.Abs(YAxis * ZAxis) <= tol && Math.Abs(ZAxis * XAxis) <= tol &&
                   Vector3d.CrossProduct(XAxis, YAxis) * ZAxis > 0;
        }
    }

    public Point3d PointAt(double u, double v) => Origin + u * XAxis + v * YAxis;

    /// <summary>Coordinates of the projection of <paramref name="point"/> along the X and Y axes.</summary>
    public bool ClosestParameter(Point3d point, out double s, out double t)
    {
        var d = point - Origin;
        s = d * XAxis;
        t = d * YAxis;
        return IsValid && point.IsValid;
    }

    public Point3d ClosestPoint(Point3d point) => point - DistanceTo(point) * ZAxis;

    /// <summary>Signed distance along the normal.</summary>
    public double DistanceTo(Point3d point) => (point - Origin) * ZAxis;

    public bool Transform(Transform xform)
    {
        var origin = xform * Origin;
        var x = xform * (Origin + XAxis) - origin;
        var y = xform * (Origin + YAxis) - origin;
        var plane = new Plane(origin, x, y);
        if (!plane.IsValid) return false;
        this = plane;
        return true;
    }

    public bool Rotate(double angle, Vector3d axis, Point3d centerOfRotation) =>
        Transform(Geometry.Transform.Rotation(angle, axis, centerOfRotation));

    /// <summary>Plane through three points: origin at a, X towards b, Y on the side of c.</summary>
    public static Plane CreateFromPoints(Point3d origin, Point3d xPoint, Point3d yPoint) =>
        new Plane(origin, xPoint - origin, yPoint - origin);

    public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane) =>
        FitPlaneToPoints(points, out plane, out _);

    /// <summary>
    /// Least squares plane through the points, origin at their centroid. Collinear points give
    /// Inconsistent with a plane through their line (its normal as close to world Z as possible).
    /// </summary>
    public static PlaneFitResult FitPlaneToPoints(IEnumerable<Point3d> points, out Plane plane, out double maximumDeviation)
    {
        plane = Unset;
        maximumDeviation = 0;
        var list = points?.Where(p => p.IsValid).ToList() ?? new List<Point3d>();
        if (list.Count < 2) return PlaneFitResult.Failure;

        var center = GeometryText.PrincipalAxes(list, out var values, out var vectors);
        double scale = Math.Max(values[2], 0);
        if (scale <= 0) return PlaneFitResult.Failure;

        var x = vectors[2];
        if ((list[list.Count - 1] - list[0]) * x < 0) x = -x;
        var result = PlaneFitResult.Success;
        Vector3d normal;
        if (values[1] <= scale * 1e-20)
        {
            result = PlaneFitResult.Inconsistent;
            normal = Vector3d.ZAxis - (Vector3d.ZAxis * x) * x;
            if (normal.IsTiny(RhinoMath.SqrtEpsilon)) normal.PerpendicularTo(x);
        }
        else
        {
            normal = vectors[0];
            if (normal.Z < 0 || (normal.Z == 0 && Vector3d.CrossProduct(x, normal).Z < 0)) normal = -normal;
        }
        normal.Unitize();
        plane = new Plane(center, x, Vector3d.CrossProduct(normal, x));
        var fitted = plane;
        maximumDeviation = list.Max(p => Math.Abs(fitted.DistanceTo(p)));
        return result;
    }

    public static bool operator ==(Plane a, Plane b) => a.Equals(b);
    public static bool operator !=(Plane a, Plane b) => !a.Equals(b);

    public bool Equals(Plane other) => Origin.Equals(other.Origin) && XAxis.Equals(other.XAxis) && YAxis.Equals(other.YAxis) && ZAxis.Equals(other.ZAxis);
    public override bool Equals(object obj) => obj is Plane other && Equals(other);
    public override int GetHashCode() => Origin.GetHashCode() ^ (XAxis.GetHashCode() * 397) ^ (YAxis.GetHashCode() * 7919);

    /// <summary>Text form "Plane {origin} {xaxis} {yaxis}".</summary>
    public override string ToString() => $"Plane {Origin} {XAxis} {YAxis}";

    /// <summary>Reads "Plane {origin} {xaxis} {yaxis}" (orthonormal axes are kept as read, others are made so), or "Plane {origin} {normal}".</summary>
    public static bool TryParse(string text, out Plane value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Plane", out var items) || items.Count < 2 || items.Count > 3) return false;
        if (!Point3d.TryParse(items[0], out var origin) || !Vector3d.TryParse(items[1], out var x)) return false;
        if (items.Count == 2)
            value = new Plane(origin, x);
        else if (!Vector3d.TryParse(items[2], out var y))
            return false;
        else if (x.IsUnitVector && y.IsUnitVector && Math.Abs(x * y) <= RhinoMath.SqrtEpsilon)
            value = new Plane { Origin = origin, XAxis = x, YAxis = y, ZAxis = Vector3d.CrossProduct(x, y) };
        else
            value = new Plane(origin, x, y);
        return value.IsValid;
    }
}
