// Stand-in for the node editor's preview and bake: what a component draws in the viewports and
// what it adds to the host's document.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Display;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    public partial interface IGH_PreviewArgs
    {
        RhinoViewport Viewport { get; }
        DisplayPipeline Display { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        int DefaultCurveThickness { get; }
    }

    /// <summary>The arguments the host passes to a preview: its viewport and printing pipeline.</summary>
    public partial class GH_PreviewArgs : IGH_PreviewArgs
    {
        public GH_PreviewArgs(DisplayPipeline display) { Display = display; }
        public RhinoViewport Viewport => Display.Viewport;
        public DisplayPipeline Display { get; }
        /// <summary>
        /// The wire colours and the curve thickness are fixed values in this stub, whereas
        /// Grasshopper lets the user change the preview colours in its settings.
        /// </summary>
        public Color WireColour => Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected => Color.FromArgb(0, 150, 0);
        public int DefaultCurveThickness => 2;
    }

    public partial class GH_PreviewWireArgs
    {
        public GH_PreviewWireArgs(RhinoViewport viewport, DisplayPipeline pipeline, Color color, int thickness)
        {
            Viewport = viewport; Pipeline = pipeline; Color = color; Thickness = thickness;
        }
        public RhinoViewport Viewport { get; }
        public DisplayPipeline Pipeline { get; }
        public Color Color { get; }
        public int Thickness { get; }
    }

    public interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    public interface IGH_BakeAwareObject
    {
        bool IsBakeCapable { get; }
        void BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, List<Guid> obj_ids);
    }
}

namespace Grasshopper.Kernel
{
    public partial class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(RhinoViewport viewport, DisplayPipeline pipeline)
        {
            Viewport = viewport; Pipeline = pipeline;
        }
        public RhinoViewport Viewport { get; }
        public DisplayPipeline Pipeline { get; }
    }

    /// <summary>Data that draws itself in a preview.</summary>
    public interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    /// <summary>Data that adds itself to the host's document.</summary>
    public interface IGH_BakeAwareData
    {
        bool BakeGeometry(Rhino.RhinoDoc doc, Rhino.DocObjects.ObjectAttributes att, out Guid obj_guid);
    }
}
