/*
 * Builds or edits a Rhino aligned (linear) dimension for Grasshopper and also splits it back into
 * its parts. SolveInstance reads the twelve inputs in the order of the inputs array and merges the
 * settings inputs into the dimension's overrides. If any input other than the dimension carries a
 * value, it copies or creates a dimension. It rebuilds the geometry only when a point or offset is
 * supplied. Every output is then filled in the order of the outputs array, so both arrays and the
 * read/write sequences in SolveInstance must stay in step.
 */
using IO = IOComponents;
namespace IOComponents.Rhinoceros.Annotations
{
  public sealed class Component_AlignedDimension : Component_Annotation
  {
    /// <summary>
    /// Every input is optional, so the component can edit an incoming dimension, build one from
    /// points alone, or both. The position in this array is the read order used by SolveInstance
    /// through the di counter.
    /// </summary>
    static readonly IO.ZuiComponent.ParamDefinition[] inputs = new IO.ZuiComponent.ParamDefinition[]
    {
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_LinearDimension{ Name = "Aligned Dimension"
      , NickName = "D"
      , Description = "The Rhino aligned dimension" 
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Plane{ Name = "Plane"
      , NickName = "P"
      , Description = "Plane that this annotation lies on." 
      , Optional = true
      , Hidden = true
      }, IO.ZuiComponent.ParamRelevance.Primary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Point
      { Name = "Point A"
      , NickName = "A"
      , Description = "First dimension point" 
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Point
      { Name = "Point B"
      , NickName = "B"
      , Description = "Second dimension point" 
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
      { Name = "Offset"
      , NickName = "O"
      , Description = "Offset for the base line."
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String
      { Name = "Text Override"
      , NickName = "T"
      , Description = "Dimension text. If left empty the length of the dimension will be used."
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_ModelAnnotationStyle
      { Name = "Style"
      , NickName = "As"
      , Description = "The annotation style." 
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Primary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationTextSettings
      { Name = "Text Settings"
      , NickName = "Te"
      , Description = "Text Settings"
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationDimensionSettings
      { Name = "Dimension Settings"
      , NickName = "Di"
      , Description = "Dimension Settings"
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings
      { Name = "Arrow Settings"
      , NickName = "Ar"
      , Description = "Arrow Settings"
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationUnitsSettings
      { Name = "Units Settings"
      , NickName = "Un"
      , Description = "Units Settings"
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationToleranceSettings
      { Name = "Tolerance Settings"
      , NickName = "To"
      , Description = "Tolerance Settings"
      , Optional = true
      }, IO.ZuiComponent.ParamRelevance.Secondary),
    };

    /// <summary>
    /// Mirrors the inputs one for one in the same order, because SolveInstance writes outputs by
    /// advancing the oi counter through this array.
    /// </summary>
    static readonly IO.ZuiComponent.ParamDefinition[] outputs = new IO.ZuiComponent.ParamDefinition[]
    {
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_LinearDimension{ Name = "Aligned Dimension"
      , NickName = "D"
      , Description = "The Rhino aligned dimension" 
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Plane{ Name = "Plane"
      , NickName = "P"
      , Description = "Plane that this annotation lies on."
      , Hidden = true
      }, IO.ZuiComponent.ParamRelevance.Primary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Point
      { Name = "Point A"
      , NickName = "A"
      , Description = "First dimension point"
      , Hidden = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Point
      { Name = "Point B"
      , NickName = "B"
      , Description = "Second dimension point"
      , Hidden = true
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
      { Name = "Offset"
      , NickName = "O"
      , Description = "Offset for the base line."
      }, IO.ZuiComponent.ParamRelevance.Binding),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Kernel.Parameters.Param_String
      { Name = "Text Override"
      , NickName = "T"
      , Description = "Dimension text. If left empty the length of the dimension will be used."
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_ModelAnnotationStyle{ Name = "Style"
      , NickName = "As"
      , Description = "The annotation style."
      }, IO.ZuiComponent.ParamRelevance.Primary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationTextSettings
      { Name = "Text Settings"
      , NickName = "Te"
      , Description = "Text Settings"
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationDimensionSettings
      { Name = "Dimension Settings"
      , NickName = "Di"
      , Description = "Dimension Settings"
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings
      { Name = "Arrow Settings"
      , NickName = "Ar"
      , Description = "Arrow Settings"
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationUnitsSettings
      { Name = "Units Settings"
      , NickName = "Un"
      , Description = "Units Settings"
      }, IO.ZuiComponent.ParamRelevance.Secondary),
      new IO.ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationToleranceSettings
      { Name = "Tolerance Settings"
      , NickName = "To"
      , Description = "Tolerance Settings"
      }, IO.ZuiComponent.ParamRelevance.Secondary),
    };
    /// <summary>
    /// Places the component in the primary exposure group of its Annotations subcategory.
    /// </summary>
    public override Grasshopper.Kernel.GH_Exposure Exposure => Grasshopper.Kernel.GH_Exposure.primary;
    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override System.Guid ComponentGuid
    {
      get { return new System.Guid("{76c87974-75f6-40b1-a6f6-3ced07a6c903}"); }
    }
    /// <summary>
    /// The icon is loaded from an embedded SVG resource named "AlignedDimension".
    /// </summary>
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("AlignedDimension");

    /// <summary>
    /// Initializes a new instance of the Component_AlignedDimension class.
    /// </summary>
    public Component_AlignedDimension()
      : base("Aligned Dimension", "DimAligned", 
      "Aligned Dimension", ModuleOptions.ComponentsCategory, "Annotations")
    { }

    /// <summary>
    /// Exposes the static definitions to the base class, which builds the component's parameters
    /// from them.
    /// </summary>
    protected override IO.ZuiComponent.ParamDefinition[] Inputs => inputs;

    protected override IO.ZuiComponent.ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
    {
      // di advances once per read, so each TryGetData call pulls the input whose position matches
      // the inputs array.
      int di = 0;
      // Any read that reports failure ends the solve before a single output is set.
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Kernel.Types.GH_LinearDimension dimension))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Rhino.Geometry.Plane? plType))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Rhino.Geometry.Point3d? pointa))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Rhino.Geometry.Point3d? pointb))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out double? offset))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out string text))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.ModelAnnotationStyle newStyle))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.AnnotationTextSettings textSettings))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.AnnotationDimensionSettings dimensionSettings))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.AnnotationArrowSettings arrowSettings))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.AnnotationUnitsSettings unitsSettings))
        return;
      if (!TryGetData(DA, inputs[di++].Param.Name, out Grasshopper.Rhinoceros.Annotations.AnnotationToleranceSettings toleranceSettings))
        return;

      // Starts from the incoming dimension's own overrides, or null when no dimension is
      // connected.
      var dimOverrides = dimension?.GetOverrides();

      // adjust dimension style with compatible overrides
      textSettings?.GetDimensionStyle(ref dimOverrides);
      // Each settings object receives the overrides by ref, so it may replace the instance, and
      // each later call works on the result of the one before.
      dimensionSettings?.GetDimensionStyle(ref dimOverrides);
      arrowSettings?.GetDimensionStyle(ref dimOverrides);
      unitsSettings?.GetDimensionStyle(ref dimOverrides);
      toleranceSettings?.GetDimensionStyle(ref dimOverrides);

      // The dimension input is left out of this list, so a bare dimension with nothing else
      // connected skips the edit and passes straight to the outputs unchanged.
      if (IO.ZuiComponent.AnyHasValue(new object[] { pointa, pointb, offset, plType, text, newStyle, textSettings, dimensionSettings, arrowSettings, unitsSettings, toleranceSettings }))
      {
        // This is captured before the missing points are filled in from the existing dimension.
        // Afterwards pointa and pointb would no longer be null, and the test could no longer tell
        // whether the user gave them.
        bool pointsGiven = pointa != null || pointb != null || offset != null;
        if (dimension?.Value != null)
        {
          // take missing inputs from the existing dimension
          dimension.Value.Get3dPoints(out var ext1, out var ext2, out var _, out var _, out var dimLine, out var _);
          pointa ??= ext1;
          pointb ??= ext2;
          if (!offset.HasValue)
            offset = new Rhino.Geometry.Plane(ext1, ext1 - ext2, dimension.Value.Plane.ZAxis).DistanceTo(dimLine);
        }

        // The result is a shallow copy when the input holds a LinearDimension; otherwise,
        // including when no dimension is given, a fresh default LinearDimension is used.
        var dim = dimension?.Value?.DuplicateShallow() as Rhino.Geometry.LinearDimension
          ?? new Rhino.Geometry.LinearDimension();
        
        // Setting the plane here only matters when no points are given, because the rebuild below
        // replaces dim completely.
        if (plType.HasValue)
          dim.Plane = plType.Value;

        // The dimension is rebuilt from scratch only when a point or an offset is given as an
        // input, with the rest taken from the existing dimension above; a change to only the plane,
        // text, style or settings keeps the duplicated geometry.
        if (pointsGiven)
        {
          // With no existing dimension, missing points fall back to the plane origin, or the world
          // origin without a plane, and the offset falls back to 0.
          pointa ??= plType?.Origin ?? Rhino.Geometry.Point3d.Origin;
          pointb ??= plType?.Origin ?? Rhino.Geometry.Point3d.Origin;
          offset ??= 0.0;

          var xdir = Rhino.Geometry.Vector3d.Zero;
          var ydir = Rhino.Geometry.Vector3d.Zero;

          if (plType.HasValue)
          {
            //Project points onto the plane
            var wp = plType.Value;
            // Projecting both points keeps the measured length and the new frame inside the given
            // plane.
            pointa = wp.ClosestPoint(pointa.Value);
            pointb = wp.ClosestPoint(pointb.Value);

            xdir = pointb.Value - pointa.Value;
            // Coincident points cannot define a direction, so the solve ends with no output at
            // all.
            if (xdir.Length < Rhino.RhinoMath.ZeroTolerance)
              return;
            // Z cross xdir lies in the plane at right angles to the measured direction. For
            // example, Z (0,0,1) and xdir (10,0,0) give (0,10,0).
            ydir = Rhino.Geometry.Vector3d.CrossProduct(wp.ZAxis, xdir);
          }
          else
          {
            xdir = pointb.Value - pointa.Value;
            if (xdir.Length < Rhino.RhinoMath.ZeroTolerance)
              return;
            // Without a plane, the second axis of the frame comes from the base class helper
            // PerpVector applied to xdir.
            ydir = Component_Annotation.PerpVector(xdir);
          }

          // The frame has its origin at point A and its x axis toward point B, so the plane
          // coordinates of A are about (0,0) and those of B about (length,0).
          var linPlane = new Rhino.Geometry.Plane(pointa.Value, xdir, ydir);
          linPlane.ClosestParameter(pointa.Value, out double pax, out double pay);
          linPlane.ClosestParameter(pointb.Value, out double pbx, out double pby);
          var m1 = new Rhino.Geometry.Point2d(pax, pay);
          // m1 and m2 share the y value pay, so the two measured points sit on one line parallel
          // to the frame's x axis.
          var m2 = new Rhino.Geometry.Point2d(pbx, pay);
          // The dimension line point sits at the midpoint, shifted by the offset along the frame's
          // y axis. For A=(0,0), B=(10,0) and offset 2 this gives m0=(5,2).
          var m0 = 0.5 * (m1 + m2) + new Rhino.Geometry.Vector2d(0, offset.Value);
          // This replaces the duplicated geometry and any plane assigned above with a dimension
          // built on the new frame.
          dim = new Rhino.Geometry.LinearDimension(linPlane, m1, m2, m0);
        }

        // A style input takes precedence; otherwise the incoming dimension's style is kept, which
        // can be null.
        dimension = new Grasshopper.Kernel.Types.GH_LinearDimension(dim, newStyle ?? dimension?.Style);

        // The chosen style becomes the parent style of the Rhino dimension, and the merged
        // overrides are applied after it.
        if (dimension.Style != null)
          dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle();

        dimension.SetOverrides(dimOverrides);

        // A null text leaves the current text in place; any non-null string, the empty one
        // included, is assigned.
        if (text != null)
          dimension.PlainText = text;

        // Wrapping is redone so that wrapped text reflects the possibly changed text and settings.
        if (dimension?.Value?.TextIsWrapped == true)
          dimension.Value.WrapText();
      }

      // Nothing is output when there is no dimension, for example when no inputs are connected at
      // all.
      if (dimension?.Value != null)
      {
        int oi = 0;
        TrySetData(DA, outputs[oi++].Param.Name, () => dimension);
        TrySetData(DA, outputs[oi++].Param.Name, () => dimension.Value.Plane);

        // If the 3D points cannot be read, the Point A, Point B and Offset outputs are skipped. oi
        // is still advanced by 3 so the remaining outputs keep their positions.
        if (dimension.Value.Get3dPoints(out var ext1End, out var ext2End, out var _, out var _, out var dimLineEnd, out var _))
        {
          // compute offset with the resulting plane in case the original input plane is different 
          double dimLineOffset = new Rhino.Geometry.Plane(ext1End, ext1End - ext2End, dimension.Value.Plane.ZAxis).DistanceTo(dimLineEnd);

          TrySetData(DA, outputs[oi++].Param.Name, () => ext1End);
          TrySetData(DA, outputs[oi++].Param.Name, () => ext2End);
          TrySetData(DA, outputs[oi++].Param.Name, () => dimLineOffset);
        }
        else 
          oi += 3;

        // Text, style and settings are read back from the final dimension, so they reflect any
        // inputs merged above.
        TrySetData(DA, outputs[oi++].Param.Name, () => dimension.PlainText);
        TrySetData(DA, outputs[oi++].Param.Name, () => dimension.Style);

        // Each settings output is rebuilt from dimOverrides. These include the settings inputs
        // when the edit ran, and otherwise they are only the incoming dimension's own overrides.
        TrySetData(DA, outputs[oi++].Param.Name, () => Grasshopper.Rhinoceros.Annotations.AnnotationTextSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[oi++].Param.Name, () => Grasshopper.Rhinoceros.Annotations.AnnotationDimensionSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[oi++].Param.Name, () => Grasshopper.Rhinoceros.Annotations.AnnotationArrowSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[oi++].Param.Name, () => Grasshopper.Rhinoceros.Annotations.AnnotationUnitsSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[oi++].Param.Name, () => Grasshopper.Rhinoceros.Annotations.AnnotationToleranceSettings.Attributes.From(dimOverrides));
      }
    }
  }
}
