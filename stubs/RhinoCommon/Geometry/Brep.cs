// Stand-in for the CAD host's geometry SDK: boundary representations, here planar faces bounded by closed curves (Rhino.Geometry.Brep and its parts).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry;

/// <summary>
/// RhinoCommon's enum continues past Inner with Slit, CurveOnSurface and PointOnSurface; this stub
/// declares only Outer and Inner and builds only those.
/// </summary>
public enum BrepLoopType
{
    Unknown = 0,
    Outer = 1,
    Inner = 2,
}

public partial class Brep : GeometryBase
{
    readonly List<BrepFace> faces = new List<BrepFace>();
    readonly List<BrepLoop> loops = new List<BrepLoop>();
    readonly List<BrepEdge> edges = new List<BrepEdge>();

    /// <summary>
    /// RhinoCommon returns a BrepFaceList and a BrepLoopList from these; this stub returns
    /// read-only views of its own lists.
    /// </summary>
    public IReadOnlyList<BrepFace> Faces => faces;
    public IReadOnlyList<BrepLoop> Loops => loops;

    public override ObjectType ObjectType => ObjectType.Brep;
    public override bool IsValid => faces.Count > 0 && faces.All(f => f.IsValid);

    // One face on plane, bounded by the outer curve and holed by the inner ones.
    void AddFace(Plane plane, Curve outer, IEnumerable<Curve> inner)
    {
        var face = new BrepFace(this, faces.Count, plane);
        faces.Add(face);
        foreach (var (curve, type) in new[] { (outer, BrepLoopType.Outer) }.Concat(inner.Select(c => (c, BrepLoopType.Inner))))
        {
            var loop = new BrepLoop(this, face, loops.Count, type, curve);
            loops.Add(loop);
            face.AddLoop(loop);
            foreach (var segment in curve.DuplicateSegments())
                edges.Add(new BrepEdge(this, edges.Count, segment));
        }
        face.FitSurface();
    }

    public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);

    /// <summary>
    /// Planar faces from closed planar curves: coplanar curves nest by containment; a curve inside
    /// an even number of others bounds a face, one inside an odd number is a hole of the smallest
    /// curve around it. Curves that are open or not planar are skipped; null when nothing is left.
    /// </summary>
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
    {
        tolerance = Math.Max(tolerance, RhinoMath.ZeroTolerance);
        var items = new List<(Curve curve, Plane plane, List<Point2d> outline, double area)>();
        foreach (var curve in inputLoops ?? Enumerable.Empty<Curve>())
        {
            if (curve is null || !curve.IsClosed || !curve.TryGetPlane(out var plane, tolerance)) continue;
            var outline = curve.ToPolyline(tolerance, 0, 0, 0).Select(p =>
            {
                plane.ClosestParameter(p, out var u, out var v);
                return new Point2d(u, v);
            }).ToList();
            items.Add((curve.DuplicateCurve(), plane, outline, Math.Abs(curve.SignedArea(plane))));
        }
        if (items.Count == 0) return null;

        items = items.OrderByDescending(x => x.area).ToList();
        var parent = new int[items.Count];
        var depth = new int[items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            parent[i] = -1;
            for (int j = i - 1; j >= 0; j--)
            {
                if (!Coplanar(items[i].plane, items[j].plane, tolerance)) continue;
                items[j].plane.ClosestParameter(items[i].curve.PointAtStart, out var u, out var v);
                if (Inside(items[j].outline, new Point2d(u, v))) { parent[i] = j; break; }
            }
            depth[i] = parent[i] < 0 ? 0 : depth[parent[i]] + 1;
        }

        var result = new List<Brep>();
        for (int i = 0; i < items.Count; i++)
        {
            if (depth[i] % 2 != 0) continue;
            var brep = new Brep();
            var holes = Enumerable.Range(0, items.Count).Where(k => parent[k] == i).Select(k => items[k].curve);
            brep.AddFace(items[i].plane, items[i].curve, holes);
            result.Add(brep);
        }
        return result.ToArray();
    }

    static bool Coplanar(Plane a, Plane b, double tolerance) =>
        a.ZAxis.IsParallelTo(b.ZAxis, RhinoMath.SqrtEpsilon) && Math.Abs(a.DistanceTo(b.Origin)) <= tolerance;

    // Even-odd ray test against a closed outline.
    static bool Inside(List<Point2d> outline, Point2d p)
    {
        bool inside = false;
        for (int i = 0, j = outline.Count - 1; i < outline.Count; j = i++)
        {
            var a = outline[i];
            var b = outline[j];
            if ((a.Y > p.Y) != (b.Y > p.Y) && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) inside = !inside;
        }
        return inside;
    }

    public override bool Transform(Transform xform)
    {
        var copy = Rebuild(c =>
        {
            if (c.Transform(xform)) return c;
            var nurbs = c.ToNurbsCurve();
            return nurbs.Transform(xform) ? nurbs : null;
        }, p => p.Transform(xform) ? p : Plane.Unset);
        if (copy is null) return false;
        faces.Clear(); loops.Clear(); edges.Clear();
        foreach (var face in copy.faces)
            AddFace(face.Plane, face.OuterLoop.Curve, face.Loops.Where(l => l.LoopType == BrepLoopType.Inner).Select(l => l.Curve));
        return true;
    }

    // A copy with every loop curve and face plane passed through the given maps.
    Brep Rebuild(Func<Curve, Curve> mapCurve, Func<Plane, Plane> mapPlane)
    {
        var copy = new Brep();
        foreach (var face in faces)
        {
            var plane = mapPlane(face.Plane);
            var outer = mapCurve(face.OuterLoop.Curve.DuplicateCurve());
            var inner = face.Loops.Where(l => l.LoopType == BrepLoopType.Inner).Select(l => mapCurve(l.Curve.DuplicateCurve())).ToList();
            if (!plane.IsValid || outer is null || inner.Any(c => c is null)) return null;
            copy.AddFace(plane, outer, inner);
        }
        copy.SetUserStringsFrom(this);
        return copy;
    }

    void SetUserStringsFrom(Brep other)
    {
        var strings = other.GetUserStrings();
        foreach (string key in strings.Keys) SetUserString(key, strings[key]);
    }

    public override GeometryBase Duplicate() => Rebuild(c => c, p => p);

    public override BoundingBox GetBoundingBox(bool accurate)
    {
        var box = BoundingBox.Empty;
        foreach (var loop in loops) box.Union(loop.Curve.GetBoundingBox(accurate));
        return box;
    }

    /// <summary>Text form "Brep (N faces)".</summary>
    public override string ToString() => $"Brep ({faces.Count} {(faces.Count == 1 ? "face" : "faces")})";
}

/// <summary>A planar face: its plane as surface, trimmed by its loops.</summary>
public partial class BrepFace : Surface
{
    readonly List<BrepLoop> loops = new List<BrepLoop>();
    PlaneSurface surface;

    internal BrepFace(Brep brep, int index, Plane plane)
    {
        Brep = brep;
        FaceIndex = index;
        Plane = plane;
    }

    internal void AddLoop(BrepLoop loop) => loops.Add(loop);

    // The surface spans the outer loop's extents in the face plane.
    internal void FitSurface()
    {
        var box = OuterLoop.Curve.GetBoundingBox(Plane);
        surface = new PlaneSurface(Plane, new Interval(box.Min.X, box.Max.X), new Interval(box.Min.Y, box.Max.Y));
    }

    public Brep Brep { get; }
    public int FaceIndex { get; }
    internal Plane Plane { get; }
    public IReadOnlyList<BrepLoop> Loops => loops;
    public BrepLoop OuterLoop => loops.FirstOrDefault(l => l.LoopType == BrepLoopType.Outer);

    public override bool IsValid => surface?.IsValid == true && OuterLoop is not null;
    public override Interval Domain(int direction) => surface.Domain(direction);
    public override Point3d PointAt(double u, double v) => surface.PointAt(u, v);

    public override bool TryGetPlane(out Plane plane, double tolerance)
    {
        plane = Plane;
        return plane.IsValid;
    }

    public override bool Transform(Transform xform) => false;
    public override BoundingBox GetBoundingBox(bool accurate) => OuterLoop.Curve.GetBoundingBox(accurate);
    /// <summary>
    /// DuplicateFace, below, ignores its duplicateMeshes argument in this stub, unlike RhinoCommon,
    /// which also copies the face's render meshes when it is true.
    /// </summary>
    public override GeometryBase Duplicate() => DuplicateFace(false);

    /// <summary>The face alone, as a new single-face brep.</summary>
    public Brep DuplicateFace(bool duplicateMeshes) =>
        Brep.CreatePlanarBreps(loops.Select(l => l.Curve), RhinoMath.ZeroTolerance)?.FirstOrDefault();

    public override Brep ToBrep() => DuplicateFace(false);

    public override string ToString() => $"BrepFace {FaceIndex} ({loops.Count} loops)";
}

public partial class BrepLoop
{
    internal BrepLoop(Brep brep, BrepFace face, int index, BrepLoopType type, Curve curve)
    {
        Brep = brep;
        Face = face;
        LoopIndex = index;
        LoopType = type;
        Curve = curve;
    }

    internal Curve Curve { get; }
    public Brep Brep { get; }
    public BrepFace Face { get; }
    public int LoopIndex { get; }
    public BrepLoopType LoopType { get; }

    /// <summary>A copy of the loop as one closed 3D curve.</summary>
    public Curve To3dCurve() => Curve.DuplicateCurve();

    public override string ToString() => $"BrepLoop {LoopIndex} ({LoopType})";
}

public partial class BrepEdge
{
    readonly Curve curve;

    internal BrepEdge(Brep brep, int index, Curve curve)
    {
        Brep = brep;
        EdgeIndex = index;
        this.curve = curve;
    }

    public Brep Brep { get; }
    public int EdgeIndex { get; }

    public override string ToString() => $"BrepEdge {EdgeIndex}";
}
