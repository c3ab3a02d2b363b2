/*
 * Zooms a view so that a set of geometry fits in it, with an optional border factor, and outputs
 * the adjusted view. SolveInstance measures each item's bounding box in the view's camera
 * coordinates and merges the boxes into one. It then passes that box to the viewport's
 * DollyExtents, which moves the camera to frame it. The result is returned as a new ModelView with
 * the original title, alongside the merged box and the factor actually used.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Collections;

using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;

namespace IOComponents.Rhinoceros.Viewports
{
  public class Component_ZoomExtents : ZuiComponent
  {
    public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{218d6810-99a9-4e39-89a1-a11560cfdbc5}");

    protected override Bitmap Icon => BitmapExtension.LoadSVG("ZoomExtents");

    public Component_ZoomExtents() : base("Zoom Extents","Zoom Ext","Zoom view to show all objects",ModuleOptions.ComponentsCategory,ModuleOptions.ViewportsSubcategory) { }

    /// <summary>
    /// SolveInstance reads these by position, so their order here must match the order of reads
    /// there.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[] {
      new ParamDefinition(new Param_ModelView() { Name = "View", NickName = "V", Description = "The view to adjust" },ParamRelevance.Binding),
      new ParamDefinition(new Param_Geometry() { Name = "Extents", NickName = "E", Description = "Geometry to be included in the zoom extents", Access = GH_ParamAccess.list },ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Border", NickName = "B", Description = "Border factor. If border > 1.0, then the frustum in enlarged"
        + " by this factor to provide a border around the view. A factor of 1.1"
        + " works well for parallel projections; 0.0 is suggested for perspective"
        + " projections.",Optional=true},ParamRelevance.Primary),
    };

    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelView(){ Name="View", NickName="V", Description="The view to adjust"},ParamRelevance.Binding),
      new ParamDefinition(new Param_Geometry(){ Name="Extents", NickName="E", Description="Geometry to be included in the zoom extents", Access=GH_ParamAccess.list, Hidden=true },ParamRelevance.Primary),
      new ParamDefinition(new Param_Number(){ Name="Border", NickName="B", Description="Border factor. If border > 1.0, then the frustum in enlarged"
        + " by this factor to provide a border around the view. A factor of 1.1"
        + " works well for parallel projections; 0.0 is suggested for perspective"
        + " projections." },ParamRelevance.Primary),
    };

    protected override ParamDefinition[] Inputs => inputs;

    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;

      // Without a view there is nothing to adjust, so the solve ends with no outputs.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ModelView view)) return;
      TryGetDataList(DA, inputs[i++].Param.Name, out IGH_GeometricGoo[] extents);
      TryGetData(DA, inputs[i++].Param.Name, out double? border);

      if (view is null) return;

      // A missing border becomes 0.0, the value the description suggests for perspective
      // projections.
      var factor = border ?? default;
      // Starts empty so that the first item's box becomes the union result.
      var bbox = BoundingBox.Empty;
      var viewport = view.ToViewportInfo();
      // DollyExtents takes a box in camera coordinates, so each item is measured through this
      // world-to-camera transform rather than in world space.
      var xform = viewport.GetXform(CoordinateSystem.World, CoordinateSystem.Camera);

      // A null list is treated as empty and null items are skipped, so a gap in the data does not
      // stop the zoom.
      foreach (var item in extents ?? Array.Empty<IGH_GeometricGoo>())
      {
        if (item is null) continue;
        var extent = item.GetBoundingBox(xform);
        bbox.Union(extent);
      }

      viewport.DollyExtents(bbox, factor);

      i = 0;

      // Builds a new ModelView from the modified viewport and keeps the input view's title.
      TrySetData(DA, outputs[i++].Param.Name, () => new ModelView(viewport, view.Title));
      // The reported extents are the merged camera-space box, not a world-space one.
      TrySetData(DA, outputs[i++].Param.Name, () => bbox);
      TrySetData(DA, outputs[i++].Param.Name, () => factor);
    }
  }
}
