/*
 * Builds, edits or passes through a Rhino radial or diameter dimension as a Grasshopper component,
 * then splits the result back into its plane, points, text, type, style and settings.
 * SolveInstance reads the inputs in the exact order of the inputs array and starts the style
 * overrides from any incoming dimension. It rebuilds the geometry only when some other input
 * carries data, and writes outputs in the order of the outputs array. Both arrays are addressed by
 * position, so reordering either one means reordering the matching reads or writes. While the
 * component is selected, DrawViewportWires adds a dashed guide circle for each output dimension.
 */
using System;
using System.Linq;
using Rhino;
using Rhino.ApplicationSettings;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Runtime;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Annotations;

namespace IOComponents.Rhinoceros.Annotations
{
  /// <summary>
  /// Keeps no instance state: each solve works only from the data access object, and the preview
  /// reads only the first output's volatile data.
  /// </summary>
  public sealed class Component_RadialDimension : Component_Annotation
  {
    #region constants, fields, constructor

    public override GH_Exposure Exposure => GH_Exposure.primary;

    public override Guid ComponentGuid => new Guid("{EBA95904-9EF5-40F8-8590-079055192299}");

    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("RadialDimension");

    public Component_RadialDimension()
      : base("Radial Dimension", "DimRadial", "Radial Dimension", ModuleOptions.ComponentsCategory, "Annotations") { }

    /// <summary>
    /// SolveInstance reads these by incrementing an index, so their order must match its sequence
    /// of TryGetData calls and the declared target types.
    /// </summary>
    private static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition
      (
        new Param_RadialDimension
        {
          Name = "Radial Dimension",
          NickName = "R",
          Description = "The Rhino radial dimension",
          Optional = true
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Plane
        {
          Name = "Plane",
          NickName = "P",
          Description = "Plane that this annotation lies on.",
          Optional = true,
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Curve
        {
          Name = "Curve",
          NickName = "C",
          Description = "The planar curve to assign the radius dimension.",
          Optional = true,
          Hidden = true,
          Reparameterize = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Point
        {
          Name = "Curve Point",
          NickName = "Cp",
          Description = "The point on the curve to measure the radius or diameter from." +
            Environment.NewLine + "If the point does not fall on the curve, the closest point on the curve will be used.",
          Optional = true,
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Point
        {
          Name = "Dimension Location",
          NickName = "Dl",
          Description = "The location of the end of the dimension leader." +
            Environment.NewLine + "Radius or diameter will be measured on this plane.",
          Optional = true,
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_String()
        {
          Name = "Text Override",
          NickName = "T",
          Description = "Dimension text." +
            Environment.NewLine +
            "If left empty the radius or diameter measure will be used.",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_Integer()
        {
          Name = "Dimension Type",
          NickName = "Dt",
          Description = "Dimension type: " + Environment.NewLine +
            $"{(int) AnnotationType.Diameter:D}) Diameter" + Environment.NewLine +
            $"{(int) AnnotationType.Radius:D}) Radius",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_ModelAnnotationStyle
        {
          Name = "Style",
          NickName = "As",
          Description = "The annotation style.",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationTextSettings
        {
          Name = "Text Settings",
          NickName = "Te",
          Description = "Text Settings",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationDimensionSettings
        {
          Name = "Dimension Settings",
          NickName = "Di",
          Description = "Dimension Settings",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings
        {
          Name = "Arrow Settings",
          NickName = "Ar",
          Description = "Arrow Settings",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationUnitsSettings
        {
          Name = "Units Settings",
          NickName = "Un",
          Description = "Units Settings",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationToleranceSettings
        {
          Name = "Tolerance Settings",
          NickName = "To",
          Description = "Tolerance Settings",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
    };

    /// <summary>
    /// Slots 2 to 4 are the three 3D points that SolveInstance skips as a block when they cannot be
    /// computed, so they must stay adjacent here.
    /// </summary>
    private static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition
      (
        new Param_RadialDimension
        {
          Name = "Radial Dimension",
          NickName = "R",
          Description = "The Rhino radial dimension"
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Plane
        {
          Name = "Plane",
          NickName = "P",
          Description = "Plane that this annotation lies on.",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Point
        {
          Name = "Center Point",
          NickName = "Cp",
          Description = "The center point of the radius dimension.",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Point
        {
          Name = "Curve Point",
          NickName = "Cp",
          Description = "The point on the curve to measure the radius or diameter from.",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Point
        {
          Name = "Dimension Location",
          NickName = "Dl",
          Description = "The location of the end of the dimension leader.",
          Hidden = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Text Override",
          NickName = "T",
          Description = "Dimension text."
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_Integer
        {
          Name = "Dimension Type",
          NickName = "Dt",
          Description = "Dimension type: " + Environment.NewLine +
            $"{(int) AnnotationType.Diameter:D}) Diameter" + Environment.NewLine +
            $"{(int) AnnotationType.Radius:D}) Radius",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_ModelAnnotationStyle
        {
          Name = "Style",
          NickName = "As",
          Description = "The annotation style.",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationTextSettings
        {
          Name = "Text Settings",
          NickName = "Te",
          Description = "Text Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationDimensionSettings
        {
          Name = "Dimension Settings",
          NickName = "Di",
          Description = "Dimension Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings
        {
          Name = "Arrow Settings",
          NickName = "Ar",
          Description = "Arrow Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationUnitsSettings
        {
          Name = "Units Settings",
          NickName = "Un",
          Description = "Units Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationToleranceSettings
        {
          Name = "Tolerance Settings",
          NickName = "To",
          Description = "Tolerance Settings",
        },
        ParamRelevance.Secondary
      ),
    };

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    #endregion

    #region methods

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Each read advances this index, so the i-th TryGetData call reads the i-th entry of inputs.
      // A false result from any call ends the solve with no outputs set.
      int inputParamIndex = 0;

      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out GH_RadialDimension dimension))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out Plane? plane))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out Curve curve))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out Point3d? curvePoint))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out Point3d? dimLocation))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out string textOverride))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationType? dimensionType))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out ModelAnnotationStyle style))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationTextSettings textSettings))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationDimensionSettings dimSettings))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationArrowSettings arrowSettings))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationUnitsSettings unitsSettings))
        return;
      if (!TryGetData(DA, inputs[inputParamIndex++].Param.Name, out AnnotationToleranceSettings toleranceSettings))
        return;

      // Overrides start from the incoming dimension, or null when there is none. Each settings
      // input then writes into the same object in turn, so the tolerance settings are applied
      // last.
      var dimOverrides = dimension?.GetOverrides();

      textSettings?.GetDimensionStyle(ref dimOverrides);
      dimSettings?.GetDimensionStyle(ref dimOverrides);
      arrowSettings?.GetDimensionStyle(ref dimOverrides);
      unitsSettings?.GetDimensionStyle(ref dimOverrides);
      toleranceSettings?.GetDimensionStyle(ref dimOverrides);

      // Without this block, an incoming dimension passes through unchanged. Its plane, geometry,
      // style and text are rebuilt only when AnyHasValue accepts one of these other inputs.
      if (AnyHasValue
      (
        plane,
        curve,
        curvePoint,
        dimLocation,
        textOverride,
        dimensionType,
        style,
        textSettings,
        dimSettings,
        arrowSettings,
        unitsSettings,
        toleranceSettings
      ))
      {
        // Defaults to Radius when no type is given, then clamps the value into the inclusive
        // Diameter..Radius range. An integer below Diameter becomes Diameter and one above Radius
        // becomes Radius.
        dimensionType = dimensionType ?? AnnotationType.Radius;
        if (dimensionType < AnnotationType.Diameter)
          dimensionType = AnnotationType.Diameter;
        else if (dimensionType > AnnotationType.Radius)
          dimensionType = AnnotationType.Radius;

        if (curve != null)
        {
          // Rejects a degenerate curve before any closest-point or curvature work, which needs a
          // usable curve.
          if (curve.IsShort(RhinoMath.SqrtEpsilon) || !curve.IsValid)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve is too short or invalid.");
            return;
          }
        }

        // Plane precedence, from weakest to strongest: world XY, then the incoming dimension's
        // plane, then the Plane input.
        var curvePlane = Plane.WorldXY;
        if (dimension?.Value != null)
          curvePlane = dimension.Value.Plane;
        if (plane != null)
          curvePlane = plane.Value;

        // Works on a shallow duplicate of the incoming dimension so that the input's value is not
        // edited in place. The pattern test fails on null, and a fresh dimension with all points
        // at the origin is created instead.
        var radial = dimension?.Value?.DuplicateShallow() is RadialDimension radDim
          ? radDim
          : new RadialDimension(dimensionType.Value, curvePlane, Point3d.Origin, Point3d.Origin, Point3d.Origin);

        // Assigned even for a duplicated dimension so that a Plane input replaces its old plane.
        radial.Plane = curvePlane;

        // Points are recomputed only when at least one geometric input is present. Otherwise the
        // duplicate keeps its own center, radius and leader points on the new plane.
        if (curve != null || curvePoint.HasValue || dimLocation.HasValue)
        {
          // Converts the stored 2D center into world coordinates on the current plane. It serves
          // as the last fallback for the curve point and as the center if the curve search fails.
          var centerPt = radial.Plane.PointAt(radial.CenterPoint.X, radial.CenterPoint.Y);
          // The curve point comes from the first available source in this order: the Curve Point
          // input, the leader location, the curve start, then the center.
          var ptOnCurve = curvePoint ?? dimLocation ?? curve?.PointAtStart ?? centerPt;


          if (curve == null)
          {
            // With no curve, a circle on the plane is centered at its origin and passes through
            // the chosen point. For example, with origin (0,0,0) and point (3,4,0) the radius is
            // 5.
            curve = new ArcCurve(new Circle(curvePlane, curvePlane.Origin.DistanceTo(ptOnCurve)));
          }
          else if (plane != null)
          {
            // Projects the curve onto an explicit plane, keeping the unprojected curve if the
            // projection returns null.
            curve = Curve.ProjectToPlane(curve, plane.Value) ?? curve;
          }

          // If no closest parameter is found, the curve point and center keep their earlier
          // values.
          if (curve.ClosestPoint(ptOnCurve, out var t))
          {
            ptOnCurve = curve.PointAt(t);

            var tan = curve.TangentAt(t);
            // The curvature vector points from the curve toward the center of curvature, and its
            // length is 1/R.
            var kppV = curve.CurvatureAt(t);
            var kppL = kppV.Length;
            // Below SqrtEpsilon, 1/|K|² would be huge or undefined, so no center of curvature is
            // computed.
            if (kppL < Rhino.RhinoMath.SqrtEpsilon)
            {
              AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Curve is almost linear and therefore has no curvature.");

              // The center is put on the curve itself. The plane's X axis is perpendicular to the
              // tangent within the curve plane, and its Y axis follows the tangent.
              centerPt = ptOnCurve;
              radial.Plane = new Plane(centerPt, Vector3d.CrossProduct(tan, curvePlane.ZAxis), tan);
            }
            else
            {
              // Center = P + K/|K|², which lies at distance 1/|K| along K. For a circle of radius
              // 2, |K| is 0.5, so K/0.25 is a vector of length 2 that reaches the circle's center.
              centerPt = ptOnCurve + kppV / (kppL * kppL);

              // X axis runs from the center toward the curve point, so that point lies on the
              // positive X axis of the dimension plane.
              radial.Plane = new Plane(centerPt, ptOnCurve - centerPt, tan);
            }
          }

          if (plane != null)
          {
            // An explicit plane always wins. The computed origin is moved onto it, and its axes
            // replace the curvature-based orientation.
            radial.Plane = new Plane
            (
              origin: plane.Value.ClosestPoint(radial.Plane.Origin),
              xDirection: plane.Value.XAxis,
              yDirection: plane.Value.YAxis
            );
          }

          // When no leader location is given, or it coincides with the curve point, it is pushed
          // one unit further out along the center-to-point direction so the leader has length.
          var dimPt = dimLocation ?? ptOnCurve;
          if (dimPt.EpsilonEquals(ptOnCurve, RhinoMath.SqrtEpsilon))
          {
            var dir = ptOnCurve - centerPt;
            dir.Unitize();
            dimPt += dir;
          }

          // When AdjustFromPoints returns false, this branch projects the three points onto the
          // plane and stores their plane coordinates directly.
          if (!radial.AdjustFromPoints(radial.Plane, centerPt, ptOnCurve, dimPt, 0.0))
          {
            var xformPlane = radial.Plane;
            xformPlane.ClosestParameter(centerPt, out var x1, out var y1);
            xformPlane.ClosestParameter(ptOnCurve, out var x2, out var y2);
            xformPlane.ClosestParameter(dimPt, out var x3, out var y3);

            radial.CenterPoint = new Point2d(x1, y1);
            radial.RadiusPoint = new Point2d(x2, y2);
            radial.DimlinePoint = new Point2d(x3, y3);
          }
        }

        // A Style input takes precedence over the incoming dimension's style.
        dimension = new GH_RadialDimension(radial, style ?? dimension?.Style);

        // Sets the parent dimension style before SetOverrides, so the overrides are applied on top
        // of the chosen style.
        if (dimension.Style != null)
          dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle(null);

        dimension.SetOverrides(dimOverrides);

        // A null text override keeps the existing text.
        if (textOverride != null)
          dimension.PlainText = textOverride;

        // Re-wraps the text after the text and style changes above, for dimensions flagged as
        // wrapped.
        if (dimension?.Value?.TextIsWrapped == true)
          dimension.Value.WrapText();
      }

      // Null when there was no incoming dimension and no other input set anything, in which case
      // nothing is output.
      var dim = dimension?.Value;

      if (dim != null)
      {
        // Output slots advance in step with the outputs array, including the three point slots
        // that are skipped below.
        int outputParamIndex = 0;

        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dimension);
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dim.Plane);

        if (dim.Get3dPoints(out var centerPt, out var radiusPt, out var dimLinePt, out var normal))
        {
          // Invalid points are output as null instead of invalid coordinates.
          TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => centerPt.IsValid ? centerPt : (Point3d?) null);
          TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => radiusPt.IsValid ? radiusPt : (Point3d?) null);
          TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dimLinePt.IsValid ? dimLinePt : (Point3d?) null);
        }
        else
        {
          // Skips the Center, Curve and Location slots so that the text, type, style and settings
          // outputs still land in their own slots.
          outputParamIndex += 3;
        }

        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dimension.PlainText);
        // Reports the type from the dimension itself, not from the clamped input value.
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dim.IsDiameterDimension ? AnnotationType.Diameter : AnnotationType.Radius);
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => dimension.Style);
        // The settings outputs come from the merged overrides built at the start of the solve, not
        // read back from the final dimension.
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outputParamIndex++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
      }
    }

    #endregion

    #region rendering

    public override void DrawViewportWires(IGH_PreviewArgs args)
    {
      base.DrawViewportWires(args);

      if (Attributes.Selected)
      {
        // Output 0 is the dimension output. Entries of any other goo type are filtered out.
        var dimensions = Params.Output[0].VolatileData.AllData(true).OfType<GH_RadialDimension>();

        foreach (var grDimension in dimensions)
        {
          var radDimension = grDimension.Value;

          if (radDimension != null)
          {
            var plane = radDimension.Plane;
            var center = radDimension.CenterPoint;

            // The guide radius is the 2D distance between the stored center and radius points in
            // plane coordinates.
            using (var guide = new ArcCurve(new Circle(plane, center.DistanceTo(radDimension.RadiusPoint))))
            {
              // Uses the locked-object color with thickness scaled by the display DPI, so the
              // guide matches the default curve width.
              var displayPen = new DisplayPen
              {
                Color = AppearanceSettings.LockedObjectColor,
                Thickness = args.DefaultCurveThickness * args.Display.DpiScale,
                PatternBySegment = false,
                PatternLengthInWorldUnits = false
              };

              // Draws 15-unit dashes and 15-unit gaps. With world-unit lengths turned off, these
              // lengths are not in model units.
              displayPen.SetPattern(new float[] { 15f, 15f });

              args.Display.DrawCurve(guide, displayPen);
            }
          }
        }
      }
    }
    #endregion
  }
}
