// Stand-in for the node editor's model content: GH_Hatch, a hatch with its pattern, boundary display and background (the Drafting slice fills it in).
using System.Drawing;
using Grasshopper.Rhinoceros.Drafting;
using Rhino.Geometry;

namespace Grasshopper.Kernel.Types
{
    /// <summary>A hatch: its geometry, its pattern, whether its boundary shows, and its background colour.</summary>
    public partial class GH_Hatch : GH_GeometricGoo<Hatch>
    {
        public GH_Hatch() { }
        public GH_Hatch(Hatch hatch, ModelHatchPattern pattern) : base(hatch) { Pattern = pattern; }

        public ModelHatchPattern Pattern { get; set; }
        public bool BoundaryVisible { get; set; }
        public Color BackgroundColor { get; set; }

        public override string TypeName => "Hatch";

        public GH_Hatch DuplicateHatch() => new GH_Hatch((Hatch)m_value?.Duplicate(), Pattern)
        {
            BoundaryVisible = BoundaryVisible,
            BackgroundColor = BackgroundColor,
            ReferenceID = ReferenceID,
        };
        public override IGH_GeometricGoo DuplicateGeometry() => DuplicateHatch();

        public override string ToString() => $"Hatch {Pattern?.Name.ToString() ?? "<no pattern>"}";
    }
}
