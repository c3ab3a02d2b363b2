// Stand-in for the CAD host's geometry SDK: a hatch, closed boundary loops on a plane filled with a pattern (Rhino.Geometry.Hatch).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Display;
using Rhino.DocObjects;

namespace Rhino.Geometry;

/// <summary>
/// The loops are held in plane coordinates (on z = 0); Get3dCurves gives them in world space.
/// The base point is a world point; rotation is in radians; pattern index -1 is none.
/// </summary>
public partial class Hatch : GeometryBase
{
    List<Curve> outerLoops = new List<Curve>();
    List<Curve> innerLoops = new List<Curve>();
    ColorGradient gradient;

    public Plane Plane { get; private set; } = Plane.WorldXY;
    public Point3d BasePoint { get; set; } = Point3d.Origin;
    public double PatternRotation { get; set; }
    public double PatternScale { get; set; } = 1.0;
    public int PatternIndex { get; set; } = -1;

    /// <summary>A hatch of an outer loop and its holes, given in plane coordinates; null when a loop is not closed, leaves the plane or encloses no area.</summary>
    public static Hatch Create(Plane plane, Curve outerLoop, IEnumerable<Curve> innerLoops, int hatchPatternIndex, double rotationRadians, double scale)
    {
        var inner = (innerLoops ?? Enumerable.Empty<Curve>()).ToList();
        if (!plane.IsValid || !new[] { outerLoop }.Concat(inner).All(OnPlane)) return null;
        return new Hatch
        {
            Plane = plane,
            outerLoops = { outerLoop.DuplicateCurve() },
            innerLoops = inner.Select(x => x.DuplicateCurve()).ToList(),
            PatternIndex = hatchPatternIndex,
            PatternRotation = rotationRadians,
            PatternScale = scale,
        };
    }

    static bool OnPlane(Curve curve)
    {
        if (curve is null || !curve.IsClosed) return false;
        var box = curve.GetBoundingBox(true);
        var tolerance = RhinoMath.SqrtEpsilon * Math.Max(1.0, box.Diagonal.Length);
        return Math.Abs(box.Min.Z) <= tolerance && Math.Abs(box.Max.Z) <= tolerance && Math.Abs(curve.SignedArea(Plane.WorldXY)) > tolerance * tolerance;
    }

    /// <summary>Copies of the outer or the inner loops, in world space.</summary>
    public Curve[] Get3dCurves(bool outer)
    {
        var toWorld = Geometry.Transform.ChangeBasis(Plane, Plane.WorldXY);
        return (outer ? outerLoops : innerLoops).Select(x =>
        {
            var curve = x.DuplicateCurve();
            curve.Transform(toWorld);
            return curve;
        }).ToArray();
    }

    public ColorGradient GetGradientFill() => gradient?.Duplicate();
    public void SetGradientFill(ColorGradient fill) => gradient = fill?.Duplicate();

    public override ObjectType ObjectType => ObjectType.Hatch;
    public override bool IsValid => Plane.IsValid && outerLoops.Count > 0;

    public override bool Transform(Transform xform)
    {
        var outer = Get3dCurves(true);
        var inner = Get3dCurves(false);
        var plane = Plane;
        if (!outer.Concat(inner).All(x => x.Transform(xform)) || !plane.Transform(xform)) return false;
        var toPlane = Geometry.Transform.ChangeBasis(Plane.WorldXY, plane);
        foreach (var curve in outer.Concat(inner)) curve.Transform(toPlane);
        Plane = plane;
        outerLoops = outer.ToList();
        innerLoops = inner.ToList();
        BasePoint = xform * BasePoint;
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate)
    {
        var box = BoundingBox.Empty;
        foreach (var curve in Get3dCurves(true).Concat(Get3dCurves(false))) box.Union(curve.GetBoundingBox(accurate));
        return box;
    }

    public override GeometryBase Duplicate()
    {
        var copy = (Hatch)base.Duplicate();
        copy.outerLoops = outerLoops.Select(x => x.DuplicateCurve()).ToList();
        copy.innerLoops = innerLoops.Select(x => x.DuplicateCurve()).ToList();
        copy.gradient = gradient?.Duplicate();
        return copy;
    }

    /// <summary>Text form "Hatch {plane} N loops".</summary>
    public override string ToString() => $"Hatch {Plane} {outerLoops.Count + innerLoops.Count} loops";
}
