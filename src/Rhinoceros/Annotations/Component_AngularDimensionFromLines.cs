/*
 * Builds or edits a Rhino angular dimension from two lines inside a Grasshopper component.
 * SolveInstance reads twelve optional inputs in the order of the inputs array and merges the five
 * settings inputs into one overrides style. When any input other than the dimension has a value,
 * it rebuilds the geometry: it starts from a shallow copy of the incoming dimension or a new
 * default one, fills in missing lines, and derives a working plane from the lines. It then places
 * the dimension arc through either the text point or the midpoint of an arc spanning the line
 * ends. Results are written back in the order of the outputs array.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;

using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;

using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Geometry.Intersect;

namespace IOComponents.Rhinoceros.Annotations
{
  public sealed class Component_AngularDimensionFromLines : Component_Annotation
  {
    /// <summary>
    /// SolveInstance reads these by position through inIndex, so the order here must match the
    /// sequence of TryGetData calls and their out types.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_AngularDimension
      {
        Name = "Angle Dimension", NickName = "D",
        Description = "The Rhino anglular dimension",
        Optional = true
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Plane
      {
        Name = "Plane", NickName = "P", Description = "Plane that this annotation lies on.",
        Optional = true
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_Line
      {
        Name = "Line A", NickName = "A", Description = "The line which defines the direction of the first leg of the angle.",
        Optional = true
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Line
      {
        Name = "Line B", NickName = "B", Description = "The line which defines the direction of the second leg of the angle.",
        Optional = true
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Point
      {
        Name = "Dimension Location", NickName = "Dl", Description = "A point on the dimension arc.",
        Optional = true
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_String
      {
        Name = "Text Override", NickName = "T",
        Description = "Dimension text. If left empty the length of the dimension will be used.",
        Optional = true
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_ModelAnnotationStyle
      {
        Name = "Style", NickName = "As", Description = "The annotation style.",
        Optional = true
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_AnnotationTextSettings
      {
        Name = "Text Settings", NickName = "Te",
        Description = "Text Settings",
        Optional = true
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationDimensionSettings
      {
        Name = "Dimension Settings", NickName = "Di",
        Description = "Dimension Settings",
        Optional = true
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationArrowSettings
      {
        Name = "Arrow Settings", NickName = "Ar",
        Description = "Arrow Settings",
        Optional = true
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationUnitsSettings
      {
        Name = "Units Settings", NickName = "Un",
        Description = "Units Settings",
        Optional = true
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationToleranceSettings
      {
        Name = "Tolerance Settings", NickName = "To",
        Description = "Tolerance Settings",
        Optional = true
      }, ParamRelevance.Secondary)
    };

    /// <summary>
    /// This array mirrors the inputs array one to one and is written by position through outIndex,
    /// so the two must be reordered together.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_AngularDimension
      {
        Name = "Angle Dimension", NickName = "D", Description = "The Rhino anglular dimension"
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Plane
      {
        Name = "Plane", NickName = "P", Description = "Plane that this annotation lies on.",
        Hidden = true
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_Line
      {
        Name = "Line A", NickName = "A", Description = "The line which defines the direction of the first leg of the angle.",
        Hidden = true
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Line
      {
        Name = "Line B", NickName = "B", Description = "The line which defines the direction of the second leg of the angle.",
        Hidden = true
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Point
      {
        Name = "Dimension Location", NickName = "Dl", Description = "A point on the dimension arc.",
        Hidden = true
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_String
      {
        Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the length of the dimension will be used."
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_ModelAnnotationStyle
      {
        Name = "Style", NickName = "As", Description = "The annotation style."
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_AnnotationTextSettings
      {
        Name = "Text Settings", NickName = "Te", Description = "Text Settings"
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationDimensionSettings
      {
        Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings"
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationArrowSettings
      {
        Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings"
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationUnitsSettings
      {
        Name = "Units Settings", NickName = "Un", Description = "Units Settings"
      }, ParamRelevance.Secondary),

      new ParamDefinition(new Param_AnnotationToleranceSettings
      {
        Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings"
      }, ParamRelevance.Secondary)
    };

    public override GH_Exposure Exposure => GH_Exposure.secondary;
    /// <summary>
    /// Grasshopper identifies the component type in saved definitions by this Guid, so changing it
    /// detaches existing instances.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{08a8ba79-88b0-47c7-8e8b-be30d6ce6b50}");

    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("AngleDimension");

    public Component_AngularDimensionFromLines()
      : base(name: "Angle Dimension (Lines)", nickname: "DimAngle-L",
        description: "Angle Dimension From Lines", ModuleOptions.ComponentsCategory, "Annotations")
    {
    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Each TryGetData that returns false ends the solve at once, so none of the outputs are
    /// written.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      #region Inputs
      // inIndex is incremented inside each call, so the Nth read always uses the name of
      // inputs[N].
      int inIndex = 0;
      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out GH_AngularDimension dimension))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Plane? plane))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Line? baseLine1))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Line? baseLine2))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Point3d? textPoint))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out string text))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out ModelAnnotationStyle style))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out AnnotationTextSettings textSettings))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out AnnotationDimensionSettings dimSettings))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out AnnotationArrowSettings arrowSettings))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out AnnotationUnitsSettings unitSettings))
        return;

      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out AnnotationToleranceSettings toleranceSettings))
        return;
      #endregion

      // The overrides start as the incoming dimension's overrides, or null when there is none.
      // Each settings input then writes into the same style by ref in the order Text, Dimension,
      // Arrow, Units, Tolerance.
      DimensionStyle dimOverrides = dimension?.GetOverrides();
      textSettings?.GetDimensionStyle(ref dimOverrides);
      dimSettings?.GetDimensionStyle(ref dimOverrides);
      arrowSettings?.GetDimensionStyle(ref dimOverrides);
      unitSettings?.GetDimensionStyle(ref dimOverrides);
      toleranceSettings?.GetDimensionStyle(ref dimOverrides);

      // The dimension input is left out of this test. A lone incoming dimension therefore skips
      // the rebuild and passes straight to the outputs with its geometry unchanged.
      if (AnyHasValue(plane, baseLine1, baseLine2, textPoint, text, style, textSettings, dimSettings, arrowSettings, unitSettings, toleranceSettings))
      {
        // The default plane is WorldXY unless a dimension is supplied. A plane input or the lines'
        // intersection replaces it below.
        Plane linPlane = Plane.WorldXY;
        if (dimension?.Value is not null)
          linPlane = dimension.Value.Plane;

        // Use the desired target plane, if provided, collapsing its origin to the closest point on its original plane
        if (plane.HasValue)
          linPlane = new Plane(plane.Value.ClosestPoint(Point3d.Origin), plane.Value.XAxis, plane.Value.YAxis);

        // Should the dimension already exist then duplicate a shallow
        // copy to maintain as much existing convert as we can.
        AngularDimension ret = dimension?.Value?.DuplicateShallow() as AngularDimension;
        // No usable incoming dimension: start from a zero-angle arc of radius double.Epsilon.
        // AdjustFromPoints or the Plane assignment later gives it real geometry.
        if (ret is null)
        {
          // Create a new default dimension.
          ret = new AngularDimension(new Arc(new Circle(linPlane, double.Epsilon), 0.0), 0.0);
          ret.DimlinePoint = Point2d.Origin;
        }

        // This is the same object as ret, not a copy. Every change below edits the dimension that
        // is output.
        Rhino.Geometry.AngularDimension linDimension = ret;

        #region Input Vallidation

        // If there's no Line A, arbitrarily use the annotation's def points
        if (!baseLine1.HasValue)
        {
          // DefPoint1 and ArrowPoint1 are 2D coordinates on the dimension's plane. Plane.PointAt
          // maps them to world points to rebuild the first leg.
          if (dimension is not null)
          {
            Point3d start = linDimension.Plane.PointAt(linDimension.DefPoint1.X, linDimension.DefPoint1.Y);
            Point3d end = linDimension.Plane.PointAt(linDimension.ArrowPoint1.X, linDimension.ArrowPoint1.Y);

            baseLine1 = new Line(start, end);
          }
          else
            baseLine1 = baseLine2;
        }

        // If there's no Line B, arbitrarily use the annotation's def points
        if (!baseLine2.HasValue)
        {
          if (dimension is not null)
          {
            Point3d start = linDimension.Plane.PointAt(linDimension.DefPoint2.X, linDimension.DefPoint2.Y);
            Point3d end = linDimension.Plane.PointAt(linDimension.ArrowPoint2.X, linDimension.ArrowPoint2.Y);

            baseLine2 = new Line(start, end);
          }
          else 
            baseLine2 = baseLine1;
        }

        // Project input lines onto the given plane if one is provided
        if (plane.HasValue)
        {
          // Each endpoint is dropped perpendicularly onto the input plane, which keeps the legs
          // coplanar with the requested plane before intersecting.
          baseLine1 = new Line(plane.Value.ClosestPoint(baseLine1.Value.From), plane.Value.ClosestPoint(baseLine1.Value.To));
          baseLine2 = new Line(plane.Value.ClosestPoint(baseLine2.Value.From), plane.Value.ClosestPoint(baseLine2.Value.To));
        }

        // LineLine returns parameters of the closest points on the two infinite lines, and the
        // origin is the midpoint between those points. Example: A (1,0,0)-(3,0,0) and B
        // (0,1,0)-(0,4,0) give a = -0.5 and b = -1/3, both at (0,0,0), so the plane is XY at the
        // origin. X follows A's direction, and B's direction sets the Y side.
        if (Intersection.LineLine(baseLine1.Value, baseLine2.Value, out double a, out double b))
        {
          // Lines are not parallel. Create a plane at their intersection
          linPlane = new Plane(0.5 * (baseLine1.Value.PointAt(a) + baseLine2.Value.PointAt(b)),
            baseLine1.Value.Direction, baseLine2.Value.Direction);
        }
        else if (baseLine1.Value.From != baseLine2.Value.From && baseLine1.Value.To != baseLine2.Value.To)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input lines should not be parallel.");
          return;
        }
        else if (baseLine1.Value.TryGetPlane(out linPlane))
        {
          // Lines are collinear. Create a plane parallel to one of them that has at their midpoint
          // as its origin
          linPlane = new Plane(0.5 * (baseLine1.Value.From + baseLine1.Value.To), linPlane.XAxis, linPlane.YAxis);
        }

        // Both legs are flattened onto the final plane, so the origin and both To points passed to
        // AdjustFromPoints lie in one plane.
        baseLine1 = new Line(linPlane.ClosestPoint(baseLine1.Value.From), linPlane.ClosestPoint(baseLine1.Value.To));
        baseLine2 = new Line(linPlane.ClosestPoint(baseLine2.Value.From), linPlane.ClosestPoint(baseLine2.Value.To));

        #endregion

        // Place the arc in the plane of the legs of the angle
        if (textPoint.HasValue)
          // Try and find an arc that goes through thee requested text location
          linDimension.AdjustFromPoints(linPlane, linPlane.Origin, baseLine1.Value.To, baseLine2.Value.To, textPoint.Value);
        else
        {
          // The cross product of the leg directions encodes which way Line A turns toward Line B.
          // It is used below to orient the plane's Y axis.
          Vector3d cross = Vector3d.CrossProduct(baseLine1.Value.Direction, baseLine2.Value.Direction);
          Vector3d startTest = baseLine1.Value.To - linPlane.Origin;
          // zAxis is built from the first leg and a vector perpendicular to it from PerpVector. It
          // gives a reference normal to compare the turn direction against.
          Vector3d startPerp = PerpVector(startTest, RhinoMath.ZeroTolerance);
          Vector3d zAxis = Vector3d.CrossProduct(startTest, startPerp);

          cross.Unitize();
          // A zero cross product means the leg directions are parallel. In that case linPlane is
          // kept as found above.
          if (!cross.IsZero)
          {
            // A near-zero Z in the unit cross vector means the legs lie in a plane containing the
            // world Z direction. Y is then built from cross × world X and flipped according to the
            // sign of its dot product with startPerp.
            if (Math.Abs(cross.Z) < RhinoMath.ZeroTolerance)
            {
              startPerp.Unitize();
              double dot = startPerp * cross;
              Vector3d tw = Vector3d.CrossProduct(cross, Vector3d.XAxis);
              linPlane = new Plane(linPlane.Origin, baseLine1.Value.Direction, dot < 0.0 ? tw : -tw);
            }
            else
            {
              // Y is Line B's direction, so the plane normal follows A × B. The direction is
              // negated when cross points opposite zAxis, keeping the normal on zAxis's side.
              zAxis.Unitize();
              double dot = zAxis * cross;
              Vector3d tv = baseLine2.Value.Direction;
              linPlane = new Plane(linPlane.Origin, baseLine1.Value.Direction, dot > 0.0 ? tv : -tv);
            }
          }

          // The radius is the farther of the two leg endpoints from the origin. Example: distances
          // 2 and 3 give a radius of 3, so the arc reaches the longer leg.
          double rad = Math.Max(baseLine1.Value.To.DistanceTo(linPlane.Origin),
            baseLine2.Value.To.DistanceTo(linPlane.Origin));

          // These are the endpoints' plane coordinates, turned into polar angles by Atan2 below.
          linPlane.ClosestParameter(baseLine1.Value.To, out double a0x, out double a0y);
          linPlane.ClosestParameter(baseLine2.Value.To, out double a1x, out double a1y);

          // Atan2 returns angles in -π..π.
          Interval inter = new Interval(Math.Atan2(a0y, a0x), Math.Atan2(a1y, a1x));
          // When the end angle is below the start, 2π is added to keep the interval increasing.
          // Example: start 3π/4 and end -3π/4 become 3π/4..5π/4, a π/2 span through the negative X
          // side.
          inter = new Interval(inter.T0, inter.T1 < inter.T0 ? RhinoMath.TwoPI + inter.T1 : inter.T1);

          // The midpoint of this arc serves as the dimension location when no text point is given.
          // If AdjustFromPoints fails, only the plane is assigned.
          Arc arc = new Arc(new Circle(linPlane, rad), inter);

          // Try and find an appropriate arc using the input lines' endpoints

          if (!linDimension.AdjustFromPoints(linPlane, linPlane.Origin, baseLine1.Value.To, baseLine2.Value.To, arc.MidPoint))
            linDimension.Plane = linPlane;
        }

        // The style input takes priority, and the previous dimension's style is used otherwise.
        // With neither, the style stays null and no parent style is set.
        dimension = new GH_AngularDimension(linDimension, style ?? dimension?.Style);

        // A parent style is set only when a style is present.
        if (dimension.Style is not null)
          dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle(null);

        // Overrides are applied after the parent style is set, so the merged settings from the
        // inputs sit on top of that style.
        dimension.SetOverrides(dimOverrides);

        // A null text input leaves the existing text in place.
        if (text is not null)
          dimension.PlainText = text;

        // Just trigger an update we may need.
        if (dimension.Value?.TextIsWrapped == true)
          dimension.Value.WrapText();
      }

      // Outputs are written only when a dimension exists, either passed through unchanged or
      // rebuilt above.
      if (dimension is not null)
      {
        // Each output value is supplied through a delegate.
        int outIndex = 0;

        // outIndex advances the same way inIndex does, so the Nth call targets outputs[N].
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.Value.Plane);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.Line1);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.Line2);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.DimlinePoint);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.PlainText);
        TrySetData(DA, outputs[outIndex++].Param.Name, () => dimension.Style);
        // The settings outputs are read back from the merged overrides rather than from the
        // individual inputs. They therefore also reflect values inherited from an incoming
        // dimension.
        TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
      }
    }
  }
}
