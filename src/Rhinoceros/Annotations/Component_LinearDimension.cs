/*
 * Builds or edits a Rhino linear dimension from optional inputs. SolveInstance reads every input
 * by name in the order of the inputs array, stopping if a read fails. It then merges the five
 * settings inputs into the overrides taken from any incoming dimension. If any input other than
 * the dimension itself has a value, it rebuilds the dimension: it places its geometry on a plane
 * derived from the base line and points, then applies style, overrides and text. It finally writes
 * outputs by name in the order of the outputs array, so both arrays and both index counters must
 * stay in step.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.DocObjects;
using Rhino.Geometry;
using ParamDefinition = IOComponents.ZuiComponent.ParamDefinition;

namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// Provide an easy way to create and modify <see cref="Rhino.Geometry.LinearDimension"/> instances.
    /// </summary>
    public sealed class Component_LinearDimension : Component_Annotation
    {
      #region Inputs/Outputs

      /// <summary>
      /// SolveInstance reads these with inputs[i++] in exactly this order, so reordering entries
      /// requires reordering the reads as well; every input is optional, so any subset may be
      /// connected.
      /// </summary>
      static readonly ParamDefinition[] inputs = 
      {
        new ParamDefinition(
          new Param_LinearDimension { Name = "Linear Dimension", NickName = "D", Description = "The Rhino linear dimension", Optional = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Line { Name = "Base Line", NickName = "L", Description = "Dimension base line", Optional = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Point { Name = "Point A", NickName = "A", Description = "First dimension point", Optional = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Point { Name = "Point B", NickName = "B", Description = "Second dimension point", Optional = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_String { Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the length of the dimension will be used.", Optional = true },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style.", Optional = true },
          ParamRelevance.Primary),
        new ParamDefinition(
          new Param_AnnotationTextSettings { Name = "Text Settings", NickName = "Te", Description = "Text Settings", Optional = true },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationDimensionSettings { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings", Optional = true },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationArrowSettings { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings", Optional = true },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationUnitsSettings { Name = "Units Settings", NickName = "Un", Description = "Units Settings", Optional = true },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationToleranceSettings { Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings", Optional = true },
          ParamRelevance.Secondary)
      };

      /// <summary>
      /// Mirrors the inputs one to one; SolveInstance writes them with outputs[j++] in this order,
      /// and the geometry outputs start hidden.
      /// </summary>
      static readonly ParamDefinition[] outputs = 
      {
        new ParamDefinition(
          new Param_LinearDimension { Name = "Linear Dimension", NickName = "D", Description = "The Rhino linear dimension" },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Line { Name = "Base Line", NickName = "L", Description = "Dimension base line", Hidden = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Point { Name = "Point A", NickName = "A", Description = "First dimension point", Hidden = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_Point { Name = "Point B", NickName = "B", Description = "Second dimension point", Hidden = true },
          ParamRelevance.Binding),
        new ParamDefinition(
          new Param_String { Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the length of the dimension will be used." },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style." },
          ParamRelevance.Primary),
        new ParamDefinition(
          new Param_AnnotationTextSettings { Name = "Text Settings", NickName = "Te", Description = "Text Settings" },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationDimensionSettings { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings" },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationArrowSettings { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings" },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationUnitsSettings { Name = "Units Settings", NickName = "Un", Description = "Units Settings" },
          ParamRelevance.Secondary),
        new ParamDefinition(
          new Param_AnnotationToleranceSettings { Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings" },
          ParamRelevance.Secondary)
      };

      protected override ParamDefinition[] Inputs => inputs;
      protected override ParamDefinition[] Outputs => outputs;

    #endregion

      public Component_LinearDimension() : base("Linear Dimension", "DimLinear", "Linear Dimension", ModuleOptions.ComponentsCategory, "Annotations")
      { }

      /// <inheritdoc/>
      public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

      /// <inheritdoc/>
      public override Guid ComponentGuid { get { return new Guid("{e3d2df3d-8ef3-4b2d-8b05-ce68656aaa3a}"); } }

      /// <inheritdoc/>
      protected override Bitmap Icon { get { return BitmapExtension.LoadSVG("LinearDimension"); } }
      
      /// <summary>
      /// Fits a line through the points and reports whether every point lies within tol of that
      /// line; returns false when no line can be fitted.
      /// </summary>
      private static bool IsLinear(System.Collections.Generic.IEnumerable<Point3d> points, double tol)
      {
        Line line;
        if (!Line.TryFitLineToPoints(points, out line)) {
          return false;
        }

        // The false argument measures distance to the infinite line, not the fitted segment; the
        // Polyline only serves to enumerate the points.
        return new Polyline(points).All(x => line.DistanceTo(x, false) <= tol);
      }

      /// <summary>
      /// Reads all inputs, optionally rebuilds the dimension, then publishes its parts; a failed
      /// read or a degenerate base line returns before any output is set.
      /// </summary>
      protected override void SolveInstance(IGH_DataAccess DA)
      {
        var i = 0;
        GH_LinearDimension dimension;
        // Each TryGetData returning false aborts the solve, and i advances so the next call names
        // the next input.
        if (!TryGetData(DA, inputs[i++].Param.Name, out dimension)) return;
        Line? line;
        if (!TryGetData(DA, inputs[i++].Param.Name, out line)) return;
        Point3d? p1;
        if (!TryGetData(DA, inputs[i++].Param.Name, out p1)) return;
        Point3d? p2;
        if (!TryGetData(DA, inputs[i++].Param.Name, out p2)) return;
        string text;
        if (!TryGetData(DA, inputs[i++].Param.Name, out text)) return;
        ModelAnnotationStyle style;
        if (!TryGetData(DA, inputs[i++].Param.Name, out style)) return;
        AnnotationTextSettings textSettings;
        if (!TryGetData(DA, inputs[i++].Param.Name, out textSettings)) return;
        AnnotationDimensionSettings dimensionSettings;
        if (!TryGetData(DA, inputs[i++].Param.Name, out dimensionSettings)) return;
        AnnotationArrowSettings arrowSettings;
        if (!TryGetData(DA, inputs[i++].Param.Name, out arrowSettings)) return;
        AnnotationUnitsSettings unitSettings;
        if (!TryGetData(DA, inputs[i++].Param.Name, out unitSettings)) return;
        AnnotationToleranceSettings toleranceSettings;
        if (!TryGetData(DA, inputs[i++].Param.Name, out toleranceSettings)) return;

        // Start with override settings, if any
        var dimOverrides = dimension?.GetOverrides();

        // dimOverrides is null here when no dimension was given; it is passed by ref so each
        // settings object present can update it, in this fixed order.
        textSettings?.GetDimensionStyle(ref dimOverrides);
        dimensionSettings?.GetDimensionStyle(ref dimOverrides);
        arrowSettings?.GetDimensionStyle(ref dimOverrides);
        unitSettings?.GetDimensionStyle(ref dimOverrides);
        toleranceSettings?.GetDimensionStyle(ref dimOverrides);
        
        // When only the dimension input has data, this block is skipped and the incoming dimension
        // passes through unchanged.
        if (ZuiComponent.AnyHasValue(line, p1, p2, text, style, textSettings, dimensionSettings, arrowSettings, unitSettings, toleranceSettings))
        {
          // Starts from a shallow duplicate of the incoming value, or a new LinearDimension; this
          // object survives only if no point or line input is given.
          var ld = (dimension?.Value?.DuplicateShallow() as LinearDimension) ?? new LinearDimension();

          if (p1.HasValue || p2.HasValue || line.HasValue)
          {
            // Missing points fall back to the line ends, and with neither given they default to
            // the origin. For example, with only a line (0,0,0)-(10,0,0), lineStart is (0,0,0) and
            // lineEnd is (10,0,0).
            var lineStart = p1 ?? ((line?.From).GetValueOrDefault());
            var lineEnd = p2 ?? ((line?.To).GetValueOrDefault());

            // Without a line input the base line runs from the first point to the second.
            var baseLine = line ?? new Line(lineStart, lineEnd);

            var lineDirection = Vector3d.Zero;
            Vector3d auxLineDirection = Vector3d.Zero;

            // If all four points lie on one line, no plane can be fitted, so a perpendicular to
            // the line is used instead; otherwise a plane through the points supplies the normal.
            if (IsLinear(new[]{
                baseLine.From,
                baseLine.To,
                lineStart,
                lineEnd }, Rhino.RhinoMath.SqrtEpsilon))
            {
              lineDirection = baseLine.Direction;
              // A zero-length base line, such as from equal points with no line, ends the solve
              // with no outputs.
              if (lineDirection.Length < Rhino.RhinoMath.ZeroTolerance) return;
              auxLineDirection = PerpVector(lineDirection, 1e-9);
            }
            else
            {
              Plane fittingPlane;
              if (Plane.FitPlaneToPoints(
                new[] {
                  baseLine.From,
                  baseLine.To,
                  lineStart,
                  lineEnd },
                out fittingPlane) == Rhino.Geometry.Intersect.PlaneFitResult.Failure)
              {
                return;
              }
              lineDirection = baseLine.Direction;
              if (lineDirection.Length < Rhino.RhinoMath.ZeroTolerance) return;
              // The normal crossed with the line direction gives a vector inside the fitted plane
              // that is perpendicular to the base line.
              auxLineDirection = Vector3d.CrossProduct(fittingPlane.ZAxis, lineDirection);
            }

            if (baseLine.Length > 0)
            {
              // The plane has its origin at the base line start, its X axis along the line and its
              // Y axis along auxLineDirection. Example: line (0,0,0)-(10,0,0) with A=(0,-2,0) and
              // B=(10,-2,0) fits the XY plane. That gives 2D points (0,-2) and (10,-2), or (0,2)
              // and (10,2) if the fitted normal is -Z, with the dimension line point at (0,0).
              Plane plane = new Plane(baseLine.From, baseLine.Direction, auxLineDirection);
              plane.ClosestParameter(lineStart, out var s1, out var t1);
              plane.ClosestParameter(lineEnd, out var s2, out var t2);
              plane.ClosestParameter(baseLine.From, out var s3, out var t3);
              var dimPoint1 = new Point2d(s1, t1);
              var dimPoint2 = new Point2d(s2, t2);
              var dimLinePoint = new Point2d(s3, t3);
              // Replaces the duplicate entirely, so only the style, overrides and text from the
              // incoming dimension carry over.
              ld = new LinearDimension(plane, dimPoint1, dimPoint2, dimLinePoint);
            }
          }

          // A Style input takes precedence; otherwise the incoming dimension's style is kept.
          dimension = new GH_LinearDimension(ld, style ?? dimension?.Style);

          // Note, these assignments of the parent style and overrides must happen before
          // the text assignments below as the text bounding box etc is updated on assignment, 
          // depending on the current style and overrides.
          if (dimension.Style != null)
          {
            dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle();
          }
          dimension.SetOverrides(dimOverrides);

          // Only null keeps the existing text; an empty string is still assigned.
          if (text != null)
          {
            dimension.PlainText = text;
          }

          // Re-wraps after the text and style have been set, only when wrapping is already on.
          if (dimension?.Value?.TextIsWrapped == true) dimension.Value.WrapText();
        }

        // dimension stays null only when no input had data, in which case no output is set.
        if (dimension != null)
        {
          Point3d ext1End = Point3d.Origin;
          Point3d ext2End = Point3d.Origin;
          Point3d arrow1End = Point3d.Origin;
          Point3d arrow2End = Point3d.Origin;
          Point3d dimLineEnd = Point3d.Origin;
          Point3d textPoint = Point3d.Origin;
          // Converts the dimension's plane-based layout into world-space points for the outputs
          // below.
          dimension.Value.Get3dPoints(out ext1End, out ext2End, out arrow1End, out arrow2End, out dimLineEnd, out textPoint);
        
          var j = 0;
          TrySetData(DA, outputs[j++].Param.Name, () => dimension);
          // The Base Line output is the dimension line between the arrow tips, and Points A and B
          // are the extension line ends. This is not a copy of the inputs.
          TrySetData(DA, outputs[j++].Param.Name, () => new Line(arrow1End, arrow2End) );
          TrySetData(DA, outputs[j++].Param.Name, () => ext1End);
          TrySetData(DA, outputs[j++].Param.Name, () => ext2End);
          TrySetData(DA, outputs[j++].Param.Name, () => { return dimension.PlainText; });
          TrySetData(DA, outputs[j++].Param.Name, () => { return dimension.Style; });
          // Settings outputs are derived from dimOverrides as merged above, not read back from the
          // dimension.
          TrySetData(DA, outputs[j++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
          TrySetData(DA, outputs[j++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
          TrySetData(DA, outputs[j++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
          TrySetData(DA, outputs[j++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
          TrySetData(DA, outputs[j++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
        }
      }
    }
}
