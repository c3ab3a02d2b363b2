// Stand-in for the node editor's point cloud wrapper and its parameter.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_PointCloud : GH_GeometricGoo<PointCloud>
    {
        public GH_PointCloud() { }
        public GH_PointCloud(PointCloud value) : base(value) { }
        public override bool IsValid => m_value != null && m_value.IsValid;
        public override string TypeName => "Point Cloud";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_PointCloud((PointCloud)m_value?.Duplicate()) { ReferenceID = ReferenceID };
        public override string ToString() => m_value?.ToString() ?? "Null Point Cloud";

        /// <summary>Draws the points that are not hidden, in their own colours where the cloud has colours.</summary>
        public override void DrawViewportWires(GH_PreviewWireArgs args)
        {
            if (m_value is null) return;
            foreach (var item in m_value)
                if (!item.Hidden) args.Pipeline.DrawPoint(item.Location, m_value.ContainsColors ? item.Color : args.Color);
        }
    }
}

namespace Grasshopper.Kernel.Parameters
{
    public partial class Param_PointCloud : GH_StandardParam<Types.GH_PointCloud>
    {
        public Param_PointCloud() : base("Point Cloud", "Cloud", "Contains a collection of point clouds") { }
    }
}
