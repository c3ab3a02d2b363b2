// Stand-in for the CAD host's geometry SDK: area and centroid of closed planar curves (Rhino.Geometry.AreaMassProperties).
using System;

namespace Rhino.Geometry;

public partial class AreaMassProperties : IDisposable
{
    AreaMassProperties(double area, Point3d centroid) { Area = area; Centroid = centroid; }

    public double Area { get; }
    public Point3d Centroid { get; }

    /// <summary>Area and centroid of the region a closed planar curve bounds; null for other curves.</summary>
    public static AreaMassProperties Compute(Curve closedPlanarCurve)
    {
        if (closedPlanarCurve is null || !closedPlanarCurve.IsClosed || !closedPlanarCurve.TryGetPlane(out var plane, RhinoMath.SqrtEpsilon))
            return null;
        if (closedPlanarCurve is ArcCurve circle)
            return new AreaMassProperties(Math.PI * circle.Radius * circle.Radius, circle.Arc.Center);
        double area = closedPlanarCurve.PlanarArea(plane, out var centroid);
        return area == 0 ? null : new AreaMassProperties(Math.Abs(area), centroid);
    }

    public void Dispose() { }
}
