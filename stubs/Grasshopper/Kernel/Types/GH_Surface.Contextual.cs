// Stand-in for the node editor's surface wrapper: made from a surface, held as its brep.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Surface
    {
        public GH_Surface(Surface surface) : base(surface?.ToBrep()) { }
    }
}
