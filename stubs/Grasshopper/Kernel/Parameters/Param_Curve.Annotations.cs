// Stand-in for the node editor's curve parameter: curves reparameterised to the domain 0 to 1 as they are collected.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_Curve
    {
        public override void CollectData()
        {
            base.CollectData();
            if (Reparameterize != true) return;
            foreach (var branch in m_data.Branches)
                for (int i = 0; i < branch.Count; i++)
                {
                    var curve = branch[i]?.Value?.DuplicateCurve();
                    if (curve is null || curve.Domain == new Interval(0, 1)) continue;
                    curve.Domain = new Interval(0, 1);
                    branch[i] = new Types.GH_Curve(curve) { ReferenceID = branch[i].ReferenceID };
                }
        }
    }
}
