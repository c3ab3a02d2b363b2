// Stand-in for the CAD host's geometry SDK: the base of all curves (Rhino.Geometry.Curve).
//
// Text forms of the geometry stand-ins (numbers are shortest round-trip, invariant culture; a
// point or vector is "{x,y,z}", and reading also takes it without braces or with spaces):
//   Point3d, Vector3d           {x,y,z}
//   Point2d, Vector2d           {x,y}
//   Interval                    [t0,t1]            (reading also takes "t0,t1" and "t0 To t1")
//   Plane                       Plane {origin} {xaxis} {yaxis}   (reading also takes "Plane {origin} {normal}")
//   BoundingBox                 Box {min} {max}
//   Transform                   Transform {row0} {row1} {row2} {row3}
//   Line, LineCurve             Line {from} {to}
//   Polyline, PolylineCurve     Polyline {p0} {p1} ...
//   Circle, closed ArcCurve     Circle {center} {normal} r
//   Arc, open ArcCurve          Arc {start} {mid} {end}
//   NurbsCurve                  NurbsCurve (degree d, n points)   (not read back)
//   Brep                        Brep (N faces)                    (not read back)
// Curve.TryParse reads the Line, Polyline, Circle and Arc forms into a LineCurve, PolylineCurve or
// ArcCurve. A circle read back gets the X axis that new Plane(center, normal) picks, so its seam
// may differ from the printed circle's; an arc read back is rebuilt from its three points.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry;

public abstract partial class Curve : GeometryBase
{
    Interval domain;

    internal Curve(Interval domain) { this.domain = domain; }

    public override ObjectType ObjectType => ObjectType.Curve;

    // Each kind evaluates over its own fixed parameter range; Domain is mapped linearly onto it.
    internal abstract Interval NaturalDomain { get; }
    internal abstract Point3d NaturalPointAt(double s);
    internal abstract bool TransformCurve(Transform xform);
    /// <summary>Points whose span decides planarity (vertices, control points).</summary>
    internal abstract IEnumerable<Point3d> DefiningPoints { get; }

    /// <summary>First and second derivative over the natural range (numerical unless a kind overrides it).</summary>
    internal virtual void NaturalDerivatives(double s, out Vector3d d1, out Vector3d d2)
    {
        var range = NaturalDomain;
        double h = 1e-4 * Math.Abs(range.Length);
        double s0 = Math.Max(range.Min, Math.Min(range.Max - 2 * h, s - h));
        var p0 = NaturalPointAt(s0);
        var p1 = NaturalPointAt(s0 + h);
        var p2 = NaturalPointAt(s0 + 2 * h);
        d1 = (p2 - p0) / (2 * h) + (s - (s0 + h)) * ((p2 - p1) - (p1 - p0)) / (h * h);
        d2 = ((p2 - p1) - (p1 - p0)) / (h * h);
    }

    public Interval Domain
    {
        get => domain;
        set { if (value.IsIncreasing) domain = value; }
    }

    internal double ToNatural(double t) => NaturalDomain.ParameterAt(domain.NormalizedParameterAt(t));
    internal double FromNatural(double s) => domain.ParameterAt(NaturalDomain.NormalizedParameterAt(s));

    public override bool IsValid => domain.IsIncreasing && DefiningPoints.All(p => p.IsValid);
    /// <summary>Closed when the ends meet and the curve is not a single point.</summary>
    public virtual bool IsClosed
    {
        get
        {
            var start = PointAtStart;
            if (start.DistanceTo(PointAtEnd) > RhinoMath.ZeroTolerance) return false;
            var range = NaturalDomain;
            return new[] { 0.25, 0.5, 0.75 }.Any(f => NaturalPointAt(range.ParameterAt(f)).DistanceTo(start) > RhinoMath.ZeroTolerance);
        }
    }

    public Point3d PointAt(double t) => NaturalPointAt(ToNatural(t));
    public Point3d PointAtStart => NaturalPointAt(NaturalDomain.T0);
    public Point3d PointAtEnd => NaturalPointAt(NaturalDomain.T1);

    public Vector3d TangentAt(double t)
    {
        NaturalDerivatives(ToNatural(t), out var d1, out _);
        d1.Unitize();
        return d1;
    }

    /// <summary>Curvature vector: points to the centre of curvature, length 1/radius.</summary>
    public Vector3d CurvatureAt(double t)
    {
        NaturalDerivatives(ToNatural(t), out var d1, out var d2);
        double speed2 = d1.SquareLength;
        if (speed2 <= 0) return Vector3d.Zero;
        return (d2 - ((d2 * d1) / speed2) * d1) / speed2;
    }

    /// <summary>Length by summing fine chords (kinds with an exact length override it).</summary>
    public virtual double GetLength()
    {
        var range = NaturalDomain;
        const int count = 4096;
        double length = 0;
        var previous = NaturalPointAt(range.T0);
        for (int i = 1; i <= count; i++)
        {
            var p = NaturalPointAt(range.ParameterAt((double)i / count));
            length += previous.DistanceTo(p);
            previous = p;
        }
        return length;
    }

    public bool IsShort(double tolerance) => GetLength() <= tolerance;
    public bool IsShort() => IsShort(RhinoMath.ZeroTolerance);

    /// <summary>Parameter (in Domain) of the closest point: dense sampling, then a golden section search.</summary>
    public virtual bool ClosestPoint(Point3d testPoint, out double t)
    {
        var range = NaturalDomain;
        const int count = 512;
        int best = 0;
        double bestDistance = double.MaxValue;
        for (int i = 0; i <= count; i++)
        {
            double d = NaturalPointAt(range.ParameterAt((double)i / count)).DistanceToSquared(testPoint);
            if (d < bestDistance) { bestDistance = d; best = i; }
        }
        double a = range.ParameterAt(Math.Max(0, best - 1) / (double)count);
        double b = range.ParameterAt(Math.Min(count, best + 1) / (double)count);
        double g = (Math.Sqrt(5) - 1) / 2;
        for (int k = 0; k < 100 && Math.Abs(b - a) > 1e-15 * Math.Max(1, Math.Abs(a)); k++)
        {
            double c = b - g * (b - a), d = a + g * (b - a);
            if (NaturalPointAt(c).DistanceToSquared(testPoint) < NaturalPointAt(d).DistanceToSquared(testPoint)) b = d;
            else a = c;
        }
        t = FromNatural(0.5 * (a + b));
        return IsValid;
    }

    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);

    /// <summary>
    /// Least squares plane of the curve; false when the curve leaves it by more than tolerance.
    /// A closed curve runs counter-clockwise about the plane's normal; a line gets a plane through it.
    /// </summary>
    public virtual bool TryGetPlane(out Plane plane, double tolerance)
    {
        var points = DefiningPoints.ToList();
        var fit = Plane.FitPlaneToPoints(points, out plane, out var deviation);
        double size = new BoundingBox(points).Diagonal.Length;
        if (fit == PlaneFitResult.Failure || deviation > Math.Max(tolerance, 1e-12 * size)) { plane = Plane.Unset; return false; }
        if (IsClosed && SignedArea(plane) < 0) plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
        return true;
    }

    // Shoelace area of the curve projected to the plane (positive when counter-clockwise).
    internal double SignedArea(Plane plane) => PlanarArea(plane, out _);

    internal double PlanarArea(Plane plane, out Point3d centroid)
    {
        var points = ToPolyline(1e-6 * Math.Max(1e-9, GetBoundingBox(false).Diagonal.Length), 0, 0, 0);
        double area = 0, cx = 0, cy = 0;
        for (int i = 0; i + 1 < points.Count; i++)
        {
            plane.ClosestParameter(points[i], out var x0, out var y0);
            plane.ClosestParameter(points[i + 1], out var x1, out var y1);
            double cross = x0 * y1 - x1 * y0;
            area += cross;
            cx += (x0 + x1) * cross;
            cy += (y0 + y1) * cross;
        }
        area *= 0.5;
        centroid = area == 0 ? Point3d.Unset : plane.PointAt(cx / (6 * area), cy / (6 * area));
        return area;
    }

    public virtual bool TryGetPolyline(out Polyline polyline)
    {
        polyline = null;
        return false;
    }

    public bool IsPolyline() => TryGetPolyline(out _);

    public bool TryGetArc(out Arc arc) => TryGetArc(out arc, RhinoMath.ZeroTolerance);

    /// <summary>True when the curve lies on the arc (or circle) through its start, one third, and two thirds points (end for open curves).</summary>
    public virtual bool TryGetArc(out Arc arc, double tolerance)
    {
        arc = Arc.Unset;
        var range = NaturalDomain;
        var a = PointAtStart;
        var candidate = IsClosed
            ? new Arc(new Circle(a, NaturalPointAt(range.ParameterAt(1.0 / 3)), NaturalPointAt(range.ParameterAt(2.0 / 3))), 2 * Math.PI)
            : new Arc(a, NaturalPointAt(range.Mid), PointAtEnd);
        if (!candidate.IsValid) return false;
        tolerance = Math.Max(tolerance, 1e-12 * candidate.Radius);
        for (int i = 0; i <= 64; i++)
        {
            var p = NaturalPointAt(range.ParameterAt(i / 64.0));
            if (p.DistanceTo(candidate.ClosestPoint(p)) > tolerance) return false;
        }
        arc = candidate;
        return true;
    }

    public bool TryGetEllipse(out Ellipse ellipse) => TryGetEllipse(out ellipse, RhinoMath.ZeroTolerance);

    /// <summary>
    /// A closed planar curve is an ellipse when, about its area centroid c, all its points satisfy
    /// (p-c)ᵀM(p-c) = 1 for one positive definite M (fitted by least squares); its axes and radii come from M.
    /// </summary>
    public virtual bool TryGetEllipse(out Ellipse ellipse, double tolerance)
    {
        ellipse = default;
        if (!IsClosed || !TryGetPlane(out var plane, Math.Max(tolerance, RhinoMath.SqrtEpsilon))) return false;
        if (Math.Abs(PlanarArea(plane, out var center)) <= 0) return false;
        var range = NaturalDomain;
        var samples = Enumerable.Range(0, 64).Select(i =>
        {
            plane.ClosestParameter(NaturalPointAt(range.ParameterAt(i / 64.0)), out var u, out var v);
            plane.ClosestParameter(center, out var cu, out var cv);
            return (x: u - cu, y: v - cv);
        }).ToList();
        var normal = new double[3, 3];
        var rhs = new double[3, 1];
        foreach (var (x, y) in samples)
        {
            var row = new[] { x * x, 2 * x * y, y * y };
            for (int i = 0; i < 3; i++)
            {
                rhs[i, 0] += row[i];
                for (int j = 0; j < 3; j++) normal[i, j] += row[i] * row[j];
            }
        }
        if (!GeometryText.Solve(normal, rhs)) return false;
        double a = rhs[0, 0], b = rhs[1, 0], c = rhs[2, 0];
        GeometryText.SymmetricEigen(new double[,] { { a, b, 0 }, { b, c, 0 }, { 0, 0, 0 } }, out var values, out var vectors);
        // values[0] is the zero of the padding row; the other two belong to M.
        if (values[1] <= 0 || values[2] <= 0) return false;
        double r1 = 1 / Math.Sqrt(values[1]), r2 = 1 / Math.Sqrt(values[2]);
        var axis = plane.XAxis * vectors[1].X + plane.YAxis * vectors[1].Y;
        var frame = new Plane(center, axis, Vector3d.CrossProduct(plane.ZAxis, axis));
        var candidate = new Ellipse(frame, r1, r2);
        tolerance = Math.Max(tolerance, 1e-9 * r1);
        foreach (var (x, y) in samples)
        {
            // Along the ray from the centre through the sample, the ellipse lies at radius / sqrt(q).
            double du = x * vectors[1].X + y * vectors[1].Y, dv = -x * vectors[1].Y + y * vectors[1].X;
            double q = du * du / (r1 * r1) + dv * dv / (r2 * r2);
            double radius = Math.Sqrt(x * x + y * y);
            if (q <= 0 || Math.Abs(radius - radius / Math.Sqrt(q)) > tolerance) return false;
        }
        ellipse = candidate;
        return true;
    }

    /// <summary>
    /// Points along the curve: chords deviate at most <paramref name="tolerance"/> from it, turn at most
    /// <paramref name="angleTolerance"/> (0 = any), are no longer than <paramref name="maximumEdgeLength"/>
    /// (0 = any), and are not split below <paramref name="minimumEdgeLength"/>.
    /// </summary>
    public virtual Polyline ToPolyline(double tolerance, double angleTolerance, double minimumEdgeLength, double maximumEdgeLength)
    {
        var range = NaturalDomain;
        tolerance = Math.Max(tolerance, 1e-12);
        var result = new Polyline { NaturalPointAt(range.T0) };
        const int start = 16;
        for (int i = 0; i < start; i++)
            Subdivide(range.ParameterAt((double)i / start), range.ParameterAt((double)(i + 1) / start), 0);
        return result;

        void Subdivide(double s0, double s1, int depth)
        {
            var p0 = NaturalPointAt(s0);
            var p1 = NaturalPointAt(s1);
            double sm = 0.5 * (s0 + s1);
            var pm = NaturalPointAt(sm);
            double chord = p0.DistanceTo(p1);
            bool split = depth < 20 && chord > minimumEdgeLength &&
                (new Line(p0, p1).DistanceTo(pm, true) > tolerance ||
                 (maximumEdgeLength > 0 && chord > maximumEdgeLength) ||
                 (angleTolerance > 0 && Vector3d.VectorAngle(pm - p0, p1 - pm) > angleTolerance));
            if (split)
            {
                Subdivide(s0, sm, depth + 1);
                Subdivide(sm, s1, depth + 1);
            }
            else
            {
                result.Add(p1);
            }
        }
    }

    public virtual Curve[] DuplicateSegments() => new[] { DuplicateCurve() };

    public abstract NurbsCurve ToNurbsCurve();

    /// <summary>
    /// A curve of the given degree through points of this curve (spaced by the tolerances),
    /// by global interpolation with chord length parameters.
    /// </summary>
    public Curve Fit(int degree, double fitTolerance, double angleTolerance)
    {
        var points = ToPolyline(Math.Max(fitTolerance, RhinoMath.SqrtEpsilon), angleTolerance, 0, 0);
        if (points.Count > 200) points = new Polyline(Enumerable.Range(0, 200).Select(i => points[(int)Math.Round(i * (points.Count - 1) / 199.0)]));
        var fitted = NurbsCurve.Interpolate(points, degree);
        if (fitted is not null) fitted.Domain = Domain;
        return fitted;
    }

    public override bool Transform(Transform xform) => TransformCurve(xform);

    public Curve DuplicateCurve() => (Curve)Duplicate();

    /// <summary>The curve projected along the plane's normal onto the plane; null when that fails.</summary>
    public static Curve ProjectToPlane(Curve curve, Plane plane)
    {
        if (curve is null || !plane.IsValid) return null;
        var n = plane.ZAxis;
        var projection = Geometry.Transform.Identity;
        double d = (Vector3d)plane.Origin * n;
        var m = new[] { n.X, n.Y, n.Z };
        for (int r = 0; r < 3; r++)
        {
            for (int c = 0; c < 3; c++) projection[r, c] -= m[r] * m[c];
            projection[r, 3] = d * m[r];
        }
        Curve result = curve is ArcCurve arc && !arc.Arc.Normal.IsParallelTo(n, RhinoMath.SqrtEpsilon) ? arc.ToNurbsCurve() : curve.DuplicateCurve();
        if (result is ArcCurve flat)
        {
            var a = flat.Arc;
            var p = a.Plane;
            p.Origin = plane.ClosestPoint(p.Origin);
            a.Plane = p;
            flat.Arc = a;
        }
        else if (!result.Transform(projection))
        {
            return null;
        }
        result.Domain = curve.Domain;
        return result;
    }

    /// <summary>Reads the Line, Polyline, Circle and Arc text forms (see the top of this file).</summary>
    public static bool TryParse(string text, out Curve curve)
    {
        curve = null;
        if (Line.TryParse(text, out var line)) curve = new LineCurve(line);
        else if (Polyline.TryParse(text, out var polyline)) curve = new PolylineCurve(polyline);
        else if (Circle.TryParse(text, out var circle)) curve = new ArcCurve(circle);
        else if (Arc.TryParse(text, out var arc)) curve = new ArcCurve(arc);
        return curve is not null;
    }
}
