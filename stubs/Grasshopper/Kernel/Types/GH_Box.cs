// Stand-in for the node editor's box wrapper: an axis-aligned box.
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Box : GH_GeometricGoo<BoundingBox>
    {
        public GH_Box() { }
        /// <summary>
        /// This stub wraps an axis-aligned BoundingBox, unlike Grasshopper's GH_Box, which holds an
        /// oriented Box.
        /// </summary>
        public GH_Box(BoundingBox value) : base(value) { }
        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Box";
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Box(m_value);
        public override BoundingBox GetBoundingBox(Transform xform) => IsValid ? new BoundingBox(m_value.GetCorners(), xform) : BoundingBox.Empty;
        /// <summary>The box holding the moved corners.</summary>
        public override IGH_GeometricGoo Transform(Transform xform) => new GH_Box(GetBoundingBox(xform));
        public override void DrawViewportWires(GH_PreviewWireArgs args) { if (IsValid) args.Pipeline.DrawLines(m_value.GetEdges(), args.Color); }
        public override string ToString() => m_value.ToString();
    }
}
