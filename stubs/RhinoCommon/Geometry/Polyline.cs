// Stand-in for the CAD host's geometry SDK: an ordered list of points joined by segments (Rhino.Geometry.Polyline).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial class Polyline : List<Point3d>
{
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> collection) : base(collection) { }

    public void Add(double x, double y, double z) => Add(new Point3d(x, y, z));

    /// <summary>Closed when it has at least 3 segments and its last point equals its first.</summary>
    public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    public int SegmentCount => Math.Max(0, Count - 1);
    public double Length => Enumerable.Range(0, SegmentCount).Sum(i => this[i].DistanceTo(this[i + 1]));

    public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);
    public Line[] GetSegments() => Enumerable.Range(0, SegmentCount).Select(SegmentAt).ToArray();

    /// <summary>Point at parameter t, where segment i spans [i, i+1].</summary>
    public Point3d PointAt(double t)
    {
        if (Count == 0) return Point3d.Unset;
        if (Count == 1) return this[0];
        int i = Math.Max(0, Math.Min(SegmentCount - 1, (int)Math.Floor(t)));
        return SegmentAt(i).PointAt(t - i);
    }

    public double ClosestParameter(Point3d testPoint)
    {
        double best = 0, bestDistance = double.MaxValue;
        for (int i = 0; i < SegmentCount; i++)
        {
            var segment = SegmentAt(i);
            double t = Math.Max(0, Math.Min(1, segment.ClosestParameter(testPoint)));
            double d = segment.PointAt(t).DistanceToSquared(testPoint);
            if (d < bestDistance) { bestDistance = d; best = i + t; }
        }
        return best;
    }

    public BoundingBox BoundingBox => new BoundingBox(this);

    public bool Transform(Transform xform)
    {
        for (int i = 0; i < Count; i++) this[i] = xform * this[i];
        return true;
    }

    /// <summary>Text form "Polyline {p0} {p1} ...".</summary>
    public override string ToString() => "Polyline " + string.Join(" ", this.Select(p => p.ToString()));

    public static bool TryParse(string text, out Polyline value)
    {
        value = null;
        if (!GeometryText.TrySplit(text, "Polyline", out var items) || items.Count < 2) return false;
        var result = new Polyline(items.Count);
        foreach (var item in items)
        {
            if (!Point3d.TryParse(item, out var p)) return false;
            result.Add(p);
        }
        value = result;
        return true;
    }
}
