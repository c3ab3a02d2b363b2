// Stand-in for the node editor's preview: shaded preview materials and meshing settings, and wire arguments made from a preview's own.
using System.Drawing;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public partial interface IGH_PreviewArgs
    {
        DisplayMaterial ShadeMaterial { get; }
        DisplayMaterial ShadeMaterial_Selected { get; }
        MeshingParameters MeshingParameters { get; }
    }

    public partial class GH_PreviewArgs
    {
        public DisplayMaterial ShadeMaterial => GH_Material.CreateStandardMaterial(WireColour);
        public DisplayMaterial ShadeMaterial_Selected => GH_Material.CreateStandardMaterial(WireColour_Selected);
        public MeshingParameters MeshingParameters => MeshingParameters.Default;
    }

    public partial class GH_PreviewWireArgs
    {
        /// <summary>The preview's wire colour (its selected colour for a selected object) and curve thickness.</summary>
        public GH_PreviewWireArgs(IGH_PreviewArgs args, bool selected)
            : this(args.Viewport, args.Display, selected ? args.WireColour_Selected : args.WireColour, args.DefaultCurveThickness) { }
    }

    public partial class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(Rhino.Display.RhinoViewport viewport, DisplayPipeline pipeline, DisplayMaterial material, MeshingParameters meshing)
            : this(viewport, pipeline) { Material = material; MeshingParameters = meshing; }

        public DisplayMaterial Material { get; }
        public MeshingParameters MeshingParameters { get; }
    }
}

namespace Grasshopper.Kernel.Types
{
    public partial class GH_Material
    {
        /// <summary>A plain display material of one colour.</summary>
        public static DisplayMaterial CreateStandardMaterial(Color colour) => new DisplayMaterial(colour);
    }
}
