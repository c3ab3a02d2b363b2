/*
 * Grasshopper component that creates or edits a Rhino angular dimension from a center point, two
 * direction points and a dimension-line location, plus optional text, style and settings inputs.
 * SolveInstance reads the inputs in the order of the static inputs array and merges the settings
 * objects into one DimensionStyle of overrides. When any non-dimension input has a value, it
 * rebuilds a copy of the incoming dimension, or a placeholder, from the points. Missing points are
 * taken from the incoming dimension or from one another, and a plane through them is turned so its
 * normal faces up. The result and its parts go to outputs that mirror the inputs.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using IOComponents.Properties;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;


namespace IOComponents.Rhinoceros.Annotations
{
  public sealed class Component_AngularDimensionFromPoints : Component_Annotation
  {
    /// <summary>
    /// Every input is optional, so an existing dimension can pass through unchanged or be rebuilt
    /// from points alone. SolveInstance reads these by position with index++, so the order here
    /// must match the order and out types of the TryGetData calls.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_AngularDimension()
        {
          Name        = "Angle Dimension",
          NickName    = "D",
          Description = "The Rhino anglular dimension",
          Optional    = true,
        },
      ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Center",
          NickName    = "C",
          Description = "Angle center point",
          Optional    = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Point A",
          NickName    = "A",
          Description = "End of the first angle direction",
          Optional    = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Point B",
          NickName    = "B",
          Description = "End of the second angle direction",
          Optional    = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Dimension Location",
          NickName    = "L",
          Description = "A point on the dimension line.",
          Optional    = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String()
        {
          Name        = "Text Override",
          NickName    = "T",
          Description = "Dimension text. If left empty the length of the dimension will be used.",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_ModelAnnotationStyle()
        {
          Name        = "Style",
          NickName    = "As",
          Description = "The annotation style.",
          Optional    = true,
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_AnnotationTextSettings()
        {
          Name        = "Text Settings",
          NickName    = "Te",
          Description = $"Text Settings",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationDimensionSettings()
        {
          Name        = "Dimension Settings",
          NickName    = "Di",
          Description = $"Dimension Settings",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationArrowSettings()
        {
          Name        = "Arrow Settings",
          NickName    = "Ar",
          Description = $"Arrow Settings",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationUnitsSettings()
        {
          Name        = "Units Settings",
          NickName    = "Un",
          Description = $"Units Settings",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationToleranceSettings()
        {
          Name        = "Tolerance Settings",
          NickName    = "To",
          Description = $"Tolerance Settings",
          Optional    = true,
        },
        ParamRelevance.Secondary
      ),
    };

    /// <summary>
    /// Mirrors the inputs one for one, with the four point outputs hidden. SolveInstance writes
    /// them by position, so this order must match its TrySetData calls.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_AngularDimension()
        {
          Name        = "Angle Dimension",
          NickName    = "D",
          Description = "The Rhino anglular dimension",
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Center",
          NickName    = "C",
          Description = "Angle center point",
          Hidden      = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Point A",
          NickName    = "A",
          Description = "End of the first angle direction",
          Hidden      = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Point B",
          NickName    = "B",
          Description = "End of the second angle direction",
          Hidden      = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Point()
        {
          Name        = "Dimension Location",
          NickName    = "L",
          Description = "A point on the dimension line.",
          Hidden      = true,
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_String()
        {
          Name        = "Text Override",
          NickName    = "T",
          Description = "Dimension text. If left empty the length of the dimension will be used.",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_ModelAnnotationStyle()
        {
          Name        = "Style",
          NickName    = "As",
          Description = "The annotation style.",
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_AnnotationTextSettings()
        {
          Name        = "Text Settings",
          NickName    = "Te",
          Description = $"Text Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationDimensionSettings()
        {
          Name        = "Dimension Settings",
          NickName    = "Di",
          Description = $"Dimension Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationArrowSettings()
        {
          Name        = "Arrow Settings",
          NickName    = "Ar",
          Description = $"Arrow Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationUnitsSettings()
        {
          Name        = "Units Settings",
          NickName    = "Un",
          Description = $"Units Settings",
        },
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_AnnotationToleranceSettings()
        {
          Name        = "Tolerance Settings",
          NickName    = "To",
          Description = $"Tolerance Settings",
        },
        ParamRelevance.Secondary
      ),
    };

    /// <summary>
    /// Listed in the secondary panel group and flagged obscure.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
    /// <summary>
    /// Grasshopper uses this id to find the component in saved definitions, so changing it detaches
    /// existing instances.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{20a1c36b-4ee3-449f-a910-ef50b4adddf7}");
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("AngleDimensionFromPoints");

    public Component_AngularDimensionFromPoints() : base
    (
      name: "Angle Dimension (Points)",
      nickname: "DimAngle-P",
      description: "Angle Dimension",
      category: ModuleOptions.ComponentsCategory,
      subCategory: "Annotations"
    )
    { }

    /// <summary>
    /// Both properties hand back the shared static arrays rather than building new ones per
    /// instance.
    /// </summary>
    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Each read returns at once when TryGetData returns false, so no outputs are set for that
      // solve.
      int index = 0;
      if (!TryGetData(DA, inputs[index++].Param.Name, out GH_AngularDimension dimension)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out Point3d? center)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out Point3d? pointA)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out Point3d? pointB)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out Point3d? midpoint)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out string text)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out ModelAnnotationStyle style)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationTextSettings textSettings)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationDimensionSettings dimensionSettings)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationArrowSettings arrowSettings)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationUnitsSettings unitsSettings)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationToleranceSettings toleranceSettings)) return;

      // Starts from the overrides already on the incoming dimension, or null when there is none.
      // Each settings object then gets the style by ref, so it can write into it or replace a
      // null.
      DimensionStyle dimOverrides = dimension?.GetOverrides();
      textSettings?.GetDimensionStyle(ref dimOverrides);
      dimensionSettings?.GetDimensionStyle(ref dimOverrides);
      arrowSettings?.GetDimensionStyle(ref dimOverrides);
      unitsSettings?.GetDimensionStyle(ref dimOverrides);
      toleranceSettings?.GetDimensionStyle(ref dimOverrides);

      // The rebuild runs only when AnyHasValue returns true for the inputs other than the
      // dimension itself. Otherwise dimension stays as it was read and is only split into the
      // outputs below.
      if (AnyHasValue(new object[] { center, pointA, pointB, midpoint, text, style, textSettings, dimensionSettings, arrowSettings, unitsSettings, toleranceSettings }))
      {
        // Duplicate makes a copy, so the incoming dimension object is never changed.
        AngularDimension dim = dimension?.Value?.Duplicate() as AngularDimension;
        if (dim is null)
        {
          // Placeholder used when no dimension was supplied: an arc of radius double.Epsilon
          // spanning 0.0001 radians on the world XY plane. Its plane feeds the point defaults
          // below.
          dim = new AngularDimension(new Arc(new Circle(Plane.WorldXY, double.Epsilon), 0.0001), 0.0);
          dim.DimlinePoint = Point2d.Origin;
        }

        Plane plane;
        // Without a center input, the dimension's 2D center is mapped to world space through its
        // own plane. After this step center always has a value.
        if (!center.HasValue)
        {
          plane = dim.Plane;
          center = plane.PointAt(dim.CenterPoint.X, dim.CenterPoint.Y);
        }
        // With an incoming dimension, its first arrow point is mapped to world space. Without one,
        // A falls back to B and then to center, which is set by now.
        if (!pointA.HasValue)
          pointA = dimension?.Value is null ? pointB ?? center ?? /*hack to get a default plane*/dim.Plane.PointAt(1.0, 0.0) : dim.Plane.PointAt(dim.ArrowPoint1.X, dim.ArrowPoint1.Y);
        // A is filled by now, so a missing B falls back to A when no dimension was supplied.
        // Example: only center (0,0,0) given gives A = B = (0,0,0).
        if (!pointB.HasValue)
          pointB = dimension?.Value is null ? pointA ?? center ?? /*hack to get a default plane*/dim.Plane.PointAt(1.0, 0.0) : dim.Plane.PointAt(dim.ArrowPoint2.X, dim.ArrowPoint2.Y);

        // Plane with origin at center and its X axis toward A. It is invalid when the three points
        // are collinear or coincide.
        plane = Plane.CreateFromPoints(center.Value, pointA.Value, pointB.Value);
        if (plane.IsValid)
        {
          // X × Y gives the normal, so negating the Y axis while keeping X flips the normal. A
          // nearly horizontal normal is turned toward +Y and a downward one toward +Z. Example:
          // center (0,0,0), A (1,0,0), B (0,-1,0) gives normal (0,0,-1); negating Y makes it
          // (0,0,1).
          if (Math.Abs(plane.Normal.Z) < Rhino.RhinoMath.ZeroTolerance)
            plane = new Plane(plane.Origin, plane.XAxis, plane.Normal.Y < 0.0 ? -plane.YAxis : plane.YAxis);
          else if (plane.Normal.Z < 0.0)
            plane = new Plane(plane.Origin, plane.XAxis, -plane.YAxis);
        }
        else if (!(pointA.Value - center.Value).IsTiny()) plane = new Plane(center.Value, pointA.Value - center.Value, PerpVector(pointA.Value - center.Value, 1e-9));
        else if (!(pointB.Value - center.Value).IsTiny()) plane = new Plane(center.Value, pointB.Value - center.Value, PerpVector(pointB.Value - center.Value, 1e-9));
        else { plane = new Plane(center.Value, Vector3d.XAxis, Vector3d.YAxis); dim.Plane = plane; }

        // With no location given, the midpoint of an arc from A to B around the center is used.
        // Its radius is the larger of the two distances, e.g. 2 and 3 give 3.
        if (!midpoint.HasValue)
        {
          double radius = Math.Max(pointA.Value.DistanceTo(center.Value), pointB.Value.DistanceTo(center.Value));
          plane.ClosestParameter(pointA.Value, out double a0x, out double a0y);
          plane.ClosestParameter(pointB.Value, out double a1x, out double a1y);

          // Angles of A and B in plane coordinates, from Atan2 in the range -π to π.
          Interval angDomain = new Interval(Math.Atan2(a0y, a0x), Math.Atan2(a1y, a1x));
          // When B's angle is below A's, 2π is added so the arc always runs counterclockwise from
          // A. Example: A at 2.356 and B at -2.356 gives an end of 3.927, so the midpoint lies at
          // angle π.
          angDomain = new Interval(angDomain.T0, angDomain.T1 < angDomain.T0 ? 2.0 * Math.PI + angDomain.T1 : angDomain.T1);
          Arc arc = new Arc(new Circle(plane, radius), angDomain);
          midpoint = arc.MidPoint;
        }

        // Falls back to the dimension's own plane if the plane computed above is invalid.
        dim.AdjustFromPoints(plane.IsValid ? plane : dim.Plane, center.Value, pointA.Value, pointB.Value, midpoint.Value);

        // A style input takes precedence over the incoming dimension's style. The result is null
        // when neither exists.
        dimension = new GH_AngularDimension(dim, style ?? dimension?.Style);

        // The parent style is set before SetOverrides, so the merged overrides are applied on top
        // of the chosen style.
        if (!(dimension.Style is null)) dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle(null);
        dimension.SetOverrides(dimOverrides);
        // A null text keeps the existing text, while any non-null string, even an empty one,
        // replaces it.
        if (!(text is null)) dimension.PlainText = text;
        // Text is wrapped again after the text and overrides change, so a wrapped dimension keeps
        // its wrapping.
        if (dimension?.Value?.TextIsWrapped is true) dimension.Value.WrapText();
      }

      // dimension is null only when nothing was supplied at all, and then no outputs are set.
      if (!(dimension is null))
      {
        // Outputs are written in the order of the outputs array. Center, A and B are read back
        // from the arc center and the start points of the two extension lines.
        index = 0;
        TrySetData(DA, outputs[index++].Param.Name, () => dimension);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.Arc.Center);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.Line1.From);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.Line2.From);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.DimlinePoint);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.PlainText);
        TrySetData(DA, outputs[index++].Param.Name, () => dimension.Style);
        // The five settings outputs are derived from the merged dimOverrides, not from the style
        // on the finished dimension.
        TrySetData(DA, outputs[index++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[index++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[index++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[index++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
        TrySetData(DA, outputs[index++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
      }
    }
  }
}
