/*
 * Shows curves in the Rhino viewports with a chosen colour and optional linetype, and can bake
 * them into the document. Each solve iteration appends one curve, colour and linetype triple to a
 * list that ClearData empties before a new solution, so the list holds every item of the current
 * solution. ClippingBox derives the union of the curves' bounds and caches it until the next
 * ClearData. DrawViewportWires turns each linetype into a pen whose pattern and thickness are
 * scaled for the viewport kind and unit systems, and BakeGeometry adds each curve with its own
 * colour and linetype.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Grasshopper;
using Grasshopper.Kernel;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Display;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;

namespace IOComponents.Rhinoceros.Display
{
  /// <summary>
  /// Defines the capabilities of a Grasshopper preview component that can display a set of curve geometry.
  /// </summary>
  [System.Runtime.InteropServices.Guid("eeb8f5d3-2c5e-46bd-a368-10f0f9576fe9")]
  public class Component_CustomCurveDisplay : GH_Component
  {
    #region Fields
    /// <summary>
    /// A optional clipping volume that is an axis-aligned bounding box.
    /// </summary>
    BoundingBox? _ClippingBox;

    /// <summary>
    /// A list of curve display information as a curve, a colour, and a linetype, in that order.
    /// </summary>
    readonly List<(Curve curve, Color colour, Linetype linetype)> _DisplayCurves
      = new List<(Curve, Color, Linetype)>();
    #endregion


    #region Base/Overrides
    /// <inheritdoc/>
    public Component_CustomCurveDisplay()
    : base("Custom Curve Preview", nickname: "Curve Preview", description: "Custom Curve Preview", category: "Display", subcategory: "Preview")
    { }


    /// <inheritdoc/>
    public override Guid ComponentGuid => GetType().GUID;

    /// <inheritdoc/>
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <inheritdoc/>
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("CustomCurveDisplay");


    /// <inheritdoc/>
    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // All three inputs use item access, so SolveInstance runs once per curve item and each run
      // adds one entry to _DisplayCurves.
      pManager.AddCurveParameter("Curve", "C", "Curves to draw", GH_ParamAccess.item);
      pManager[pManager.AddParameter(new Param_ModelLinetype(), "Linetype", "L", "The Rhino model linetype used to draw the curves", GH_ParamAccess.item)].Optional = true;
      // Defaults to black when nothing is connected.
      pManager.AddColourParameter("Colour", "C", "The colour used to draw the curves", GH_ParamAccess.item, Color.Black);
    }


    /// <inheritdoc/>
    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    { }


    /// <inheritdoc/>
    public override void ClearData()
    {
      base.ClearData();
      // Emptying the list and dropping the cached box makes the next ClippingBox request rebuild
      // the bounds from the new solution's curves.
      _DisplayCurves.Clear();
      _ClippingBox = null;
    }


    /// <inheritdoc/>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve inCurve = null;
      if (!DA.GetData(0, ref inCurve))
        return;
      ModelLinetype inLinetype = null;
      DA.GetData(1, ref inLinetype);
      // Stays null when no linetype is supplied; such entries are still counted for clipping and
      // baking but are skipped by DrawViewportWires.
      Linetype linetype = inLinetype?.ToLinetype(null);
      Color inColour = Color.Empty;
      if (!DA.GetData(2, ref inColour))
        return;

      _DisplayCurves.Add((inCurve, inColour, linetype));
    }

    /// <inheritdoc/>
    public override BoundingBox ClippingBox
    {
      get
      {
        // Computed once after each ClearData; with an empty list the result stays
        // BoundingBox.Empty.
        if (!_ClippingBox.HasValue)
        {
          BoundingBox cBox = BoundingBox.Empty;
          // Unions the quick, non-accurate bounding box of each curve, which may be larger than
          // the tight one.
          foreach ((Curve curve, Color _, Linetype _) in _DisplayCurves)
            cBox.Union(curve.GetBoundingBox(false));
          _ClippingBox = cBox;
        }
        return _ClippingBox.Value;
      }
    }

    /// <inheritdoc/>
    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      // Uses the document of the view being drawn, or else the Rhino document of this component's
      // Grasshopper document; without either nothing is drawn.
      RhinoDoc doc = args.Viewport.ParentView?.Document ?? OnPingDocument().RhinoDocument;
      if (doc == null)
        return;

      // Get document unit systems
      ModelUnitSystem curUnit = new ModelUnitSystem(ActiveSpace.ModelSpace, doc);
      // Length of one millimetre expressed in model units: a model in centimetres (0.01 m per
      // unit) gives 0.001 / 0.01 = 0.1.
      double toMeters = ModelUnitSystem.Value.Millimeters.MetersPerUnit / curUnit.MetersPerUnit;

      ModelUnitSystem modelUnit = new ModelUnitSystem(ActiveSpace.PageSpace, doc);
      // Same ratio for page-space units; a layout in inches gives 0.001 / 0.0254 ≈ 0.0394.
      double toPaper = ModelUnitSystem.Value.Millimeters.MetersPerUnit / modelUnit.MetersPerUnit;

      // Compute line pattern scale and length scale
      double layoutTp = 1.0;
      double layoutTc = 1.0;

      // layoutTp scales the dash pattern of linetypes that are not model-distance based and
      // layoutTc scales pen thickness, while toMeters is reused to scale model-distance patterns.
      switch (args.Viewport.ViewportType)
      {
        case ViewportType.PageViewMainViewport:
          {
            // On the layout page itself both the pattern scale and the thickness scale are the
            // page-unit factor.
            layoutTp = layoutTc = toPaper;
            break;
          }
        case ViewportType.DetailViewport:
          {
            DetailViewObject detailGeometry = doc.Objects.Find(args.Viewport.Id) as DetailViewObject;
            // In a detail, layoutTc becomes the model length of one page unit as reported by the
            // detail, or 1 when it cannot be read; the pattern scale is that length times the
            // page-unit factor, and model-distance patterns also get the document linetype scale.
            layoutTp = layoutTc = (detailGeometry?.TryGetModelLength(1.0, out double modelLength) == true) ? modelLength : 1.0;
            layoutTp *= toPaper;
            toMeters *= doc.Linetypes.LinetypeScale;
            break;
          }
        default:
          {
            // In model viewports the pattern scale and the model-distance scale are both the
            // millimetre factor times the document linetype scale, and thickness is left unscaled.
            layoutTp = toMeters = toMeters * doc.Linetypes.LinetypeScale;
            layoutTc = 1.0;
            break;
          }
      }

      foreach ((Curve curve, Color colour, Linetype linetype) in _DisplayCurves)
      {
        if (linetype == null)
          continue;

        // Model-distance linetypes follow model units; the others follow the layout or page scale
        // chosen above.
        double scalePattern = linetype.AlwaysModelDistances ? toMeters : layoutTp;
        // Wires take the selected colour while the component is selected; the thickness scale is 1
        // for model-distance linetypes, otherwise layoutTc.
        DisplayPen pen = ScalePenThickness(DisplayPen.FromLinetype(linetype, Attributes.Selected ? args.WireColour_Selected : colour, scalePattern), args.Display, linetype.AlwaysModelDistances ? 1 : layoutTc);
        args.Display.DrawCurve(curve, pen);
      }
    }

    /// <summary>
    /// Adjusts the pen in place and returns it: screen-space thickness is multiplied by the display
    /// DPI scale, any other thickness by the given scale, and a scale of 1 leaves it unchanged.
    /// </summary>
    static DisplayPen ScalePenThickness(DisplayPen pen, DisplayPipeline pipeline, double scale)
    {
      if (pen.ThicknessSpace == CoordinateSystem.Screen)
        pen.Thickness *= (float)pipeline.DpiScale;
      else if (scale != 1)
        pen.Thickness *= (float)scale;

      return pen;
    }

    /// <inheritdoc/>
    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
      // Object-sourced colour and linetype make the per-curve values set below take effect instead
      // of the layer's values.
      att.ColorSource = ObjectColorSource.ColorFromObject;
      att.LinetypeSource = ObjectLinetypeSource.LinetypeFromObject;

      foreach ((Curve curve, Color colour, Linetype linetype) in _DisplayCurves)
      {
        // The same attributes instance is reused, so each iteration overwrites the previous
        // curve's colour and linetype.
        att.ObjectColor = colour;
        att.SetCustomLinetype(linetype);

        Guid curveId = Guid.Empty;
        new Grasshopper.Kernel.Types.GH_Curve(curve).BakeGeometry(doc, att, ref curveId);
        // An empty id means the curve was not baked, so only created objects are reported.
        if (curveId != Guid.Empty)
          obj_ids.Add(curveId);
      }
    }
    #endregion
  }
}
