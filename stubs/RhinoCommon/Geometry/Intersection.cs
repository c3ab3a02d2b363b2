// Stand-in for the CAD host's geometry SDK: intersections and the plane fit result (Rhino.Geometry.Intersect).
using System;

namespace Rhino.Geometry.Intersect;

public enum PlaneFitResult
{
    Success = 0,
    Inconsistent = 1,
    Failure = -1,
}

public static partial class Intersection
{
    /// <summary>
    /// Parameters of the closest points of the two infinite lines; false when they are parallel
    /// (or either has no length).
    /// </summary>
    public static bool LineLine(Line lineA, Line lineB, out double a, out double b)
    {
        a = b = 0;
        var u = lineA.Direction;
        var v = lineB.Direction;
        var w = lineA.From - lineB.From;
        double uu = u * u, uv = u * v, vv = v * v, uw = u * w, vw = v * w;
        double denominator = uu * vv - uv * uv;
        if (uu <= 0 || vv <= 0 || denominator <= 1e-20 * uu * vv) return false;
        a = (uv * vw - vv * uw) / denominator;
        b = (uu * vw - uv * uw) / denominator;
        return true;
    }
}
