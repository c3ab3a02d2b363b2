// Stand-in for the CAD host's geometry SDK: a world-axis aligned box (Rhino.Geometry.BoundingBox).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Geometry;

public partial struct BoundingBox : IEquatable<BoundingBox>
{
    public BoundingBox(Point3d min, Point3d max) { Min = min; Max = max; }

    /// <summary>Smallest box around the valid points; Empty when there are none.</summary>
    public BoundingBox(IEnumerable<Point3d> points)
    {
        Min = Empty.Min;
        Max = Empty.Max;
        foreach (var p in points ?? Enumerable.Empty<Point3d>()) Union(p);
    }

    public BoundingBox(IEnumerable<Point3d> points, Transform xform) : this((points ?? Enumerable.Empty<Point3d>()).Select(p => xform * p)) { }

    public Point3d Min { get; set; }
    public Point3d Max { get; set; }

    /// <summary>The box that holds nothing: Min {1,1,1} above Max {-1,-1,-1}.</summary>
    public static BoundingBox Empty => new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));
    public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);

    public bool IsValid => Min.IsValid && Max.IsValid && Min.X <= Max.X && Min.Y <= Max.Y && Min.Z <= Max.Z;
    public Point3d Center => 0.5 * (Min + Max);
    public Vector3d Diagonal => Max - Min;

    public void Union(Point3d point)
    {
        if (!point.IsValid) return;
        if (!IsValid) { Min = Max = point; return; }
        Min = new Point3d(Math.Min(Min.X, point.X), Math.Min(Min.Y, point.Y), Math.Min(Min.Z, point.Z));
        Max = new Point3d(Math.Max(Max.X, point.X), Math.Max(Max.Y, point.Y), Math.Max(Max.Z, point.Z));
    }

    public void Union(BoundingBox other)
    {
        if (!other.IsValid) return;
        Union(other.Min);
        Union(other.Max);
    }

    public void Inflate(double amount)
    {
        if (!IsValid) return;
        var d = new Vector3d(amount, amount, amount);
        Min -= d;
        Max += d;
    }

    /// <summary>The 8 corners: bottom face counter-clockwise from Min, then the top face.</summary>
    public Point3d[] GetCorners()
    {
        if (!IsValid) return null;
        return new[]
        {
            new Point3d(Min.X, Min.Y, Min.Z), new Point3d(Max.X, Min.Y, Min.Z), new Point3d(Max.X, Max.Y, Min.Z), new Point3d(Min.X, Max.Y, Min.Z),
            new Point3d(Min.X, Min.Y, Max.Z), new Point3d(Max.X, Min.Y, Max.Z), new Point3d(Max.X, Max.Y, Max.Z), new Point3d(Min.X, Max.Y, Max.Z),
        };
    }

    /// <summary>The 12 edges: bottom, top, then the vertical ones; null for an invalid box.</summary>
    public Line[] GetEdges()
    {
        var c = GetCorners();
        if (c is null) return null;
        return new[]
        {
            new Line(c[0], c[1]), new Line(c[1], c[2]), new Line(c[2], c[3]), new Line(c[3], c[0]),
            new Line(c[4], c[5]), new Line(c[5], c[6]), new Line(c[6], c[7]), new Line(c[7], c[4]),
            new Line(c[0], c[4]), new Line(c[1], c[5]), new Line(c[2], c[6]), new Line(c[3], c[7]),
        };
    }

    public bool Equals(BoundingBox other) => Min.Equals(other.Min) && Max.Equals(other.Max);
    public override bool Equals(object obj) => obj is BoundingBox other && Equals(other);
    public override int GetHashCode() => Min.GetHashCode() ^ (Max.GetHashCode() * 397);

    /// <summary>Text form "Box {min} {max}".</summary>
    public override string ToString() => $"Box {Min} {Max}";

    /// <summary>Reads "Box {min} {max}"; the corners may be given in any order.</summary>
    public static bool TryParse(string text, out BoundingBox value)
    {
        value = Unset;
        if (!GeometryText.TrySplit(text, "Box", out var items) || items.Count != 2) return false;
        if (!Point3d.TryParse(items[0], out var a) || !Point3d.TryParse(items[1], out var b)) return false;
        value = new BoundingBox(a, b);
        if (!value.IsValid && a.IsValid && b.IsValid && !(a == Empty.Min && b == Empty.Max)) value = new BoundingBox(new[] { a, b });
        return true;
    }
}
