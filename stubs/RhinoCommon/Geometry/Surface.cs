// Stand-in for the CAD host's geometry SDK: surfaces (Rhino.Geometry.Surface, PlaneSurface).
using System;
using Rhino.DocObjects;

namespace Rhino.Geometry;

public abstract partial class Surface : GeometryBase
{
    public override ObjectType ObjectType => ObjectType.Surface;

    /// <summary>Parameter range in direction 0 (u) or 1 (v).</summary>
    public abstract Interval Domain(int direction);
    public abstract Point3d PointAt(double u, double v);

    public abstract bool TryGetPlane(out Plane plane, double tolerance);

    public abstract Brep ToBrep();
}

/// <summary>A rectangle of a plane: u and v are coordinates along the plane's X and Y axes.</summary>
public partial class PlaneSurface : Surface
{
    public PlaneSurface(Plane plane, Interval xExtents, Interval yExtents)
    {
        Plane = plane;
        XExtents = xExtents;
        YExtents = yExtents;
    }

    public Plane Plane { get; private set; }
    public Interval XExtents { get; private set; }
    public Interval YExtents { get; private set; }

    public override bool IsValid => Plane.IsValid && XExtents.IsIncreasing && YExtents.IsIncreasing;
    public override Interval Domain(int direction) => direction == 0 ? XExtents : YExtents;
    public override Point3d PointAt(double u, double v) => Plane.PointAt(u, v);

    public override bool TryGetPlane(out Plane plane, double tolerance)
    {
        plane = Plane;
        return plane.IsValid;
    }

    public override bool Transform(Transform xform)
    {
        var c0 = xform * Plane.PointAt(XExtents.T0, YExtents.T0);
        var cx = xform * Plane.PointAt(XExtents.T1, YExtents.T0);
        var cy = xform * Plane.PointAt(XExtents.T0, YExtents.T1);
        var plane = new Plane(c0, cx - c0, cy - c0);
        if (!plane.IsValid) return false;
        Plane = plane;
        XExtents = new Interval(0, c0.DistanceTo(cx));
        YExtents = new Interval(0, c0.DistanceTo(cy));
        return true;
    }

    public override BoundingBox GetBoundingBox(bool accurate) => new BoundingBox(new[]
    {
        PointAt(XExtents.T0, YExtents.T0), PointAt(XExtents.T1, YExtents.T0),
        PointAt(XExtents.T1, YExtents.T1), PointAt(XExtents.T0, YExtents.T1),
    });

    public override Brep ToBrep()
    {
        var corners = new Polyline
        {
            PointAt(XExtents.T0, YExtents.T0), PointAt(XExtents.T1, YExtents.T0),
            PointAt(XExtents.T1, YExtents.T1), PointAt(XExtents.T0, YExtents.T1),
            PointAt(XExtents.T0, YExtents.T0),
        };
        // This stub builds the Brep from the closed four-corner outline through
        // Brep.CreatePlanarBreps and takes the first result, or null when that call gives null.
        // RhinoCommon's Surface.ToBrep instead makes a Brep whose one face is this surface itself.
        return Brep.CreatePlanarBreps(new PolylineCurve(corners), RhinoMath.ZeroTolerance)?[0];
    }

    /// <summary>Text form "PlaneSurface {origin} {xaxis} {yaxis} [x0,x1] [y0,y1]".</summary>
    public override string ToString() => $"PlaneSurface {Plane.Origin} {Plane.XAxis} {Plane.YAxis} {XExtents} {YExtents}";
}
