// Stand-in for the node editor's plane picking: three point gets (origin, X axis, Y axis) and the
// rotations that turn a plane's axes toward a picked point.
using System;
using Rhino.Geometry;
using Rhino.Input.Custom;

namespace Grasshopper.Getters
{
    public static partial class GH_PlaneGetter
    {
        public partial class GetPlaneOrigin : GetPoint
        {
            public GetPlaneOrigin() { SetCommandPrompt("Plane origin"); }
        }

        public partial class GetPlaneXAxis : GetPoint
        {
            public GetPlaneXAxis(Plane plane)
            {
                SetCommandPrompt("Plane X axis");
                SetBasePoint(plane.Origin, true);
                DrawLineFromPoint(plane.Origin, true);
            }
        }

        public partial class GetPlaneYAxis : GetPoint
        {
            public GetPlaneYAxis(Plane plane)
            {
                SetCommandPrompt("Plane Y axis");
                SetBasePoint(plane.Origin, true);
                DrawLineFromPoint(plane.Origin, true);
            }
        }

        /// <summary>The plane turned about its normal so that its X axis points at the point (seen along the normal).</summary>
        public static Plane RotatePlaneX(Plane plane, Point3d point)
        {
            var v = point - plane.Origin;
            var x = v - (v * plane.ZAxis) * plane.ZAxis;
            if (!x.Unitize()) return plane;
            var y = Vector3d.CrossProduct(plane.ZAxis, x);
            y.Unitize();
            return new Plane(plane.Origin, x, y);
        }

        /// <summary>The plane turned about its X axis so that its Y axis points at the point (seen along the X axis).</summary>
        public static Plane RotatePlaneY(Plane plane, Point3d point)
        {
            var v = point - plane.Origin;
            var y = v - (v * plane.XAxis) * plane.XAxis;
            if (!y.Unitize()) return plane;
            return new Plane(plane.Origin, plane.XAxis, y);
        }
    }
}
