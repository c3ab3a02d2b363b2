// Stand-in for the CAD host's geometry SDK: a non-uniform rational B-spline curve (Rhino.Geometry.NurbsCurve).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial struct ControlPoint
{
    public ControlPoint(Point3d location) : this(location, 1.0) { }
    public ControlPoint(Point3d location, double weight) { Location = location; Weight = weight; }

    public Point3d Location { get; set; }
    public double Weight { get; set; }

    public override string ToString() => $"{Location} w={GeometryText.Num(Weight)}";
}

public partial class NurbsCurvePointList : IEnumerable<ControlPoint>
{
    readonly List<ControlPoint> points;

    internal NurbsCurvePointList(List<ControlPoint> points) { this.points = points; }

    public IEnumerator<ControlPoint> GetEnumerator() => points.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public partial class NurbsCurve : Curve
{
    List<ControlPoint> points;
    double[] knots; // full clamped knot vector, Count + Order values

    /// <summary>Non-rational curve with a clamped uniform knot vector over [0, count - degree].</summary>
    public NurbsCurve(int degree, IEnumerable<Point3d> points)
        : this(degree, points.Select(p => new ControlPoint(p)).ToList(), null) { }

    internal NurbsCurve(int degree, IEnumerable<ControlPoint> points, IEnumerable<double> knots)
        : base(new Interval(0, 1))
    {
        this.points = points.ToList();
        Degree = Math.Max(1, Math.Min(degree, this.points.Count - 1));
        this.knots = knots?.ToArray() ?? ClampedUniformKnots(this.points.Count, Degree);
        Domain = NaturalDomain;
    }

    static double[] ClampedUniformKnots(int count, int degree)
    {
        var result = new double[count + degree + 1];
        for (int i = 0; i < result.Length; i++) result[i] = Math.Max(0, Math.Min(count - degree, i - degree));
        return result;
    }

    public int Degree { get; private set; }
    public NurbsCurvePointList Points => new NurbsCurvePointList(points);
    public bool IsRational => points.Any(p => p.Weight != 1.0);

    internal override Interval NaturalDomain => new Interval(knots[Degree], knots[points.Count]);
    internal override IEnumerable<Point3d> DefiningPoints => points.Select(p => p.Location);

    internal override Point3d NaturalPointAt(double s)
    {
        if (points.Count == 0) return Point3d.Unset;
        int span = FindSpan(s);
        var basis = Basis(span, s);
        double x = 0, y = 0, z = 0, w = 0;
        for (int k = 0; k <= Degree; k++)
        {
            var cp = points[span - Degree + k];
            double f = basis[k] * cp.Weight;
            x += f * cp.Location.X; y += f * cp.Location.Y; z += f * cp.Location.Z; w += f;
        }
        return new Point3d(x / w, y / w, z / w);
    }

    int FindSpan(double s)
    {
        int n = points.Count - 1;
        if (s >= knots[n + 1]) return n;
        if (s <= knots[Degree]) return Degree;
        int low = Degree, high = n + 1, mid = (low + high) / 2;
        while (s < knots[mid] || s >= knots[mid + 1])
        {
            if (s < knots[mid]) high = mid; else low = mid;
            mid = (low + high) / 2;
        }
        return mid;
    }

    // The Degree + 1 non-zero B-spline basis values at s (Cox-de Boor).
    double[] Basis(int span, double s) => Basis(span, s, Degree, knots);

    static double[] Basis(int span, double s, int degree, double[] knots)
    {
        var n = new double[degree + 1];
        var left = new double[degree + 1];
        var right = new double[degree + 1];
        n[0] = 1;
        for (int j = 1; j <= degree; j++)
        {
            left[j] = s - knots[span + 1 - j];
            right[j] = knots[span + j] - s;
            double saved = 0;
            for (int r = 0; r < j; r++)
            {
                double temp = n[r] / (right[r + 1] + left[j - r]);
                n[r] = saved + right[r + 1] * temp;
                saved = left[j - r] * temp;
            }
            n[j] = saved;
        }
        return n;
    }

    /// <summary>Curve of the given degree through the points (chord length parameters, averaged knots).</summary>
    internal static NurbsCurve Interpolate(IList<Point3d> through, int degree)
    {
        int m = through.Count - 1;
        if (m < 1) return null;
        degree = Math.Max(1, Math.Min(degree, m));
        var chords = Enumerable.Range(0, m).Select(i => through[i].DistanceTo(through[i + 1])).ToArray();
        double total = chords.Sum();
        if (total <= 0) return null;
        var u = new double[m + 1];
        for (int i = 1; i <= m; i++) u[i] = u[i - 1] + chords[i - 1] / total;
        u[m] = 1;
        var knots = new double[m + degree + 2];
        for (int i = 0; i <= degree; i++) { knots[i] = 0; knots[m + 1 + i] = 1; }
        for (int j = 1; j <= m - degree; j++)
            knots[j + degree] = Enumerable.Range(j, degree).Average(i => u[i]);

        var a = new double[m + 1, m + 1];
        var b = new double[m + 1, 3];
        var shape = new NurbsCurve(degree, through.Select(p => new ControlPoint(p)), knots);
        for (int k = 0; k <= m; k++)
        {
            int span = shape.FindSpan(u[k]);
            var basis = Basis(span, u[k], degree, knots);
            for (int i = 0; i <= degree; i++) a[k, span - degree + i] = basis[i];
            b[k, 0] = through[k].X; b[k, 1] = through[k].Y; b[k, 2] = through[k].Z;
        }
        if (!GeometryText.Solve(a, b)) return null;
        var controls = Enumerable.Range(0, m + 1).Select(i => new ControlPoint(new Point3d(b[i, 0], b[i, 1], b[i, 2])));
        return new NurbsCurve(degree, controls, knots);
    }

    internal override bool TransformCurve(Transform xform)
    {
        for (int i = 0; i < points.Count; i++)
            points[i] = new ControlPoint(xform * points[i].Location, points[i].Weight);
        return true;
    }

    public override bool IsValid => points.Count > Degree && base.IsValid;

    public override bool TryGetPolyline(out Polyline polyline)
    {
        polyline = Degree == 1 ? new Polyline(points.Select(p => p.Location)) : null;
        return polyline is not null;
    }

    public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();

    public override BoundingBox GetBoundingBox(bool accurate)
    {
        if (!accurate) return new BoundingBox(DefiningPoints);
        var range = NaturalDomain;
        // With accurate set, this stub takes the box of 1025 evenly spaced parameter samples, so
        // it can sit slightly inside the curve's true extent, whereas RhinoCommon returns a tight
        // box around the curve itself.
        return new BoundingBox(Enumerable.Range(0, 1025).Select(i => NaturalPointAt(range.ParameterAt(i / 1024.0))));
    }

    public override GeometryBase Duplicate()
    {
        var copy = (NurbsCurve)base.Duplicate();
        copy.points = new List<ControlPoint>(points);
        copy.knots = (double[])knots.Clone();
        return copy;
    }

    /// <summary>Text form "NurbsCurve (degree d, n points)".</summary>
    public override string ToString() => $"NurbsCurve (degree {Degree}, {points.Count} points)";
}
