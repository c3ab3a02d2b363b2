// Stand-in for the CAD host's geometry SDK: a point cloud with optional normals, colours, values and hidden flags (Rhino.Geometry.PointCloud, PointCloudItem).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public partial class PointCloud : GeometryBase, IEnumerable<PointCloudItem>
{
    // Attribute lists are null until the first value is set; then they hold one entry per point.
    List<Point3d> points = new List<Point3d>();
    List<Vector3d> normals;
    List<Color> colors;
    List<double> values;
    List<bool> hidden;

    public PointCloud() { }
    public PointCloud(IEnumerable<Point3d> points) { this.points.AddRange(points ?? Enumerable.Empty<Point3d>()); }

    public override ObjectType ObjectType => ObjectType.PointSet;
    public override bool IsValid => points.All(p => p.IsValid);

    public int Count => points.Count;
    public PointCloudItem this[int index] => index >= 0 && index < points.Count ? new PointCloudItem(this, index) : throw new IndexOutOfRangeException();

    public bool ContainsNormals => normals is not null;
    public bool ContainsColors => colors is not null;
    public bool ContainsPointValues => values is not null;
    public bool ContainsHiddenFlags => hidden is not null;

    public Point3d[] GetPoints() => points.ToArray();
    public Vector3d[] GetNormals() => normals?.ToArray() ?? Array.Empty<Vector3d>();
    public Color[] GetColors() => colors?.ToArray() ?? Array.Empty<Color>();
    public double[] GetPointValues() => values?.ToArray() ?? Array.Empty<double>();

    internal Point3d GetLocation(int i) => points[i];
    internal Vector3d GetNormal(int i) => normals?[i] ?? Vector3d.Zero;
    internal Color GetColor(int i) => colors?[i] ?? Color.Black;
    internal double GetPointValue(int i) => values?[i] ?? 0.0;
    internal bool GetHidden(int i) => hidden?[i] ?? false;

    internal void SetLocation(int i, Point3d value) => points[i] = value;
    internal void SetNormal(int i, Vector3d value) => Ensure(ref normals, Vector3d.Zero)[i] = value;
    internal void SetColor(int i, Color value) => Ensure(ref colors, Color.Black)[i] = value;
    internal void SetPointValue(int i, double value) => Ensure(ref values, 0.0)[i] = value;
    internal void SetHidden(int i, bool value) => Ensure(ref hidden, false)[i] = value;

    List<T> Ensure<T>(ref List<T> list, T fill) => list ??= Enumerable.Repeat(fill, points.Count).ToList();

    /// <summary>Index of the point nearest to <paramref name="testPoint"/>; -1 for an empty cloud.</summary>
    public int ClosestPoint(Point3d testPoint)
    {
        int best = -1;
        double bestDistance = double.MaxValue;
        for (int i = 0; i < points.Count; i++)
        {
            double d = points[i].DistanceToSquared(testPoint);
            if (d < bestDistance) { bestDistance = d; best = i; }
        }
        return best;
    }

    /// <summary>
    /// A new cloud with <paramref name="numberOfPoints"/> points picked at random (seeded by the
    /// cloud size, so a run repeats), in their original order and with their attributes.
    /// </summary>
    public PointCloud GetRandomSubsample(uint numberOfPoints)
    {
        int count = (int)Math.Min(numberOfPoints, (uint)points.Count);
        var random = new Random(points.Count);
        var picked = Enumerable.Range(0, points.Count).OrderBy(_ => random.Next()).Take(count).OrderBy(i => i).ToList();
        var result = new PointCloud(picked.Select(i => points[i]));
        if (normals is not null) result.normals = picked.Select(i => normals[i]).ToList();
        if (colors is not null) result.colors = picked.Select(i => colors[i]).ToList();
        if (values is not null) result.values = picked.Select(i => values[i]).ToList();
        if (hidden is not null) result.hidden = picked.Select(i => hidden[i]).ToList();
        return result;
    }

    /// <summary>Moves the points; normals follow the linear part and are unitized again.</summary>
    public override bool Transform(Transform xform)
    {
        for (int i = 0; i < points.Count; i++) points[i] = xform * points[i];
        if (normals is not null)
            for (int i = 0; i < normals.Count; i++)
            {
                var n = xform * normals[i];
                n.Unitize();
                normals[i] = n;
            }
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(points);

    public override GeometryBase Duplicate()
    {
        var copy = (PointCloud)base.Duplicate();
        copy.points = new List<Point3d>(points);
        copy.normals = normals?.ToList();
        copy.colors = colors?.ToList();
        copy.values = values?.ToList();
        copy.hidden = hidden?.ToList();
        return copy;
    }

    public IEnumerator<PointCloudItem> GetEnumerator()
    {
        for (int i = 0; i < points.Count; i++) yield return new PointCloudItem(this, i);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    /// <summary>Text form "PointCloud (N points)".</summary>
    public override string ToString() => $"PointCloud ({points.Count} points)";
}

/// <summary>One point of a cloud; reading and setting go straight to the cloud.</summary>
public partial class PointCloudItem
{
    readonly PointCloud cloud;

    internal PointCloudItem(PointCloud cloud, int index)
    {
        this.cloud = cloud;
        Index = index;
    }

    public int Index { get; }

    public Point3d Location { get => cloud.GetLocation(Index); set => cloud.SetLocation(Index, value); }
    public Vector3d Normal { get => cloud.GetNormal(Index); set => cloud.SetNormal(Index, value); }
    public Color Color { get => cloud.GetColor(Index); set => cloud.SetColor(Index, value); }
    public double PointValue { get => cloud.GetPointValue(Index); set => cloud.SetPointValue(Index, value); }
    public bool Hidden { get => cloud.GetHidden(Index); set => cloud.SetHidden(Index, value); }

    public override string ToString() => $"PointCloudItem {Index} {Location}";
}
