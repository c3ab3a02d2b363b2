// Stand-in for the CAD host's SDK: a viewport's construction plane.
using Rhino.Geometry;

namespace Rhino.Display
{
    public partial class RhinoViewport
    {
        /// <summary>The plane points are picked on: world XY.</summary>
        public Plane ConstructionPlane() => Plane.WorldXY;
    }
}
