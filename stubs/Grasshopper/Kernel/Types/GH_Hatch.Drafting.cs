// Stand-in for the node editor's hatch goo: its preview draws the boundary loops.
using System.Linq;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Hatch
    {
        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (m_value is null) return;
            foreach (var curve in m_value.Get3dCurves(true).Concat(m_value.Get3dCurves(false)))
                args.Pipeline.DrawCurve(curve, args.Color, args.Thickness);
        }
    }
}
