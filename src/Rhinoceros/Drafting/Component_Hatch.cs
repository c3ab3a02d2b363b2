/*
 * Builds a hatch from a planar boundary surface, or copies an incoming hatch, then applies
 * whichever pattern, base point, rotation, scale, boundary visibility, background colour and
 * gradient fill inputs are set, and outputs the hatch and each of its properties. SolveInstance
 * reads the static input table in array order with an incrementing index, and writes the output
 * table the same way. The order of the array entries must therefore match the order of the
 * TryGetData and TrySetData calls. When none of the modifier inputs checked by AnyHasValue is set,
 * the incoming hatch goes to the outputs as it is.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Display.Params;
using static Grasshopper.Utility;
using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Drafting {
    public class Component_Hatch : ZuiComponent
  {
    /// <summary>
    /// Ten inputs; the first must stay the Hatch input, because SolveInstance stops when reading it
    /// through TryGetData fails.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[10]
    {
      new ParamDefinition(((IGH_Param) new Param_Hatch(){ Name = "Hatch", NickName = "H", Description = "The Rhino hatch", Optional = true }), ParamRelevance.Binding),
      new ParamDefinition(((IGH_Param) new Param_Surface() { Name = "Boundary", NickName = "B", Description = "The planar surface or curve which defines the boundaries of the hatch", Optional = true, Hidden = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Plane() { Name = "Plane", NickName = "P", Description = "The hatch pattern base plane", Optional = true, Hidden = true}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_ModelHatchPattern() { Name = "Hatch Pattern", NickName = "Hp", Description = "Hatch pattern style", Optional = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Point() { Name = "Base Point", NickName = "Bp", Description = "The hatch pattern base point", Optional = true, Hidden = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Number() { Name = "Rotation", NickName = "R", Description = "Pattern rotation", Optional = true, AngleParameter = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Number() { Name = "Scale", NickName = "S", Description = "Pattern scale", Optional = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Boolean() { Name = "Show Boundary", NickName = "Sb", Description = "Show Boundary", Optional = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Colour() { Name = "Background", NickName = "Bc", Description = "Background colour", Optional = true }), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_DisplayColorGradient() { Name = "Fill Style", NickName = "Fs", Description = "Fill style", Optional = true }), ParamRelevance.Primary)
    };

    /// <summary>
    /// Mirrors the input table entry for entry, so a hatch produced here can feed another instance
    /// of this component.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[10]
    {
      new ParamDefinition(((IGH_Param) new Param_Hatch(){Name = "Hatch", NickName = "H", Description = "The Rhino hatch"}), ParamRelevance.Binding),
      new ParamDefinition(((IGH_Param) new Param_Curve() { Name = "Boundary", NickName = "B", Description = "The planar curves which define the boundaries of the hatch", Access = GH_ParamAccess.list, Hidden = true}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Plane() { Name = "Plane", NickName = "P", Description = "The hatch pattern base plane", Hidden = true}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_ModelHatchPattern() { Name = "Hatch Pattern", NickName = "Hp", Description = "Hatch pattern style"}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Point() { Name = "Base Point", NickName = "Bp", Description = "The hatch pattern base point", Hidden = true}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Number() { Name = "Rotation", NickName = "R", Description = "Pattern rotation", AngleParameter = true}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Number() { Name = "Scale", NickName = "S", Description = "Pattern scale"}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Boolean() { Name = "Show Boundary", NickName = "Sb", Description = "Show Boundary"}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_Colour() { Name = "Background", NickName = "Bc", Description = "Background colour"}), ParamRelevance.Primary),
      new ParamDefinition(((IGH_Param) new Param_DisplayColorGradient() { Name = "Fill Style", NickName = "Fs", Description = "Fill style", Hidden = true }), ParamRelevance.Primary)
    };

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    public override Guid ComponentGuid => new Guid("{3BBD57F0-D6D7-4863-AB2B-D094015B286C}");

    protected override Bitmap Icon => BitmapExtension.LoadSVG("Hatch");

    public Component_Hatch() : base("Model Hatch", "Hatch", "Model Hatch", ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int index;
      GH_Hatch hatch;
      Brep boundary;
      Plane? plane = new Plane?();
      ModelHatchPattern pattern;
      Point3d? basePoint;
      double? rotation;
      double? scale;
      bool? boundaryVisible;
      Color? backgroundColor;
      ColorGradient gradientFill;
      index = 0;
      // When TryGetData reports failure for the Hatch input, no other input is read and no outputs
      // are set.
      if (!TryGetData(DA, inputs[index++].Param.Name, out hatch))
        return;
      TryGetData(DA, inputs[index++].Param.Name, out boundary);
      TryGetData(DA, inputs[index++].Param.Name, out plane);
      TryGetData(DA, inputs[index++].Param.Name, out pattern);
      TryGetData(DA, inputs[index++].Param.Name, out basePoint);
      TryGetData(DA, inputs[index++].Param.Name, out rotation);
      TryGetData(DA, inputs[index++].Param.Name, out scale);
      TryGetData(DA, inputs[index++].Param.Name, out boundaryVisible);
      TryGetData(DA, inputs[index++].Param.Name, out backgroundColor);
      TryGetData(DA, inputs[index++].Param.Name, out gradientFill);

      // Plane is not in this list, so a Plane input with none of these set leaves the hatch
      // unchanged.
      if (AnyHasValue(boundary, pattern, basePoint, rotation, scale, boundaryVisible, backgroundColor, gradientFill))
      {
        // Rejects zero and negative scales before any geometry work.
        if (scale.HasValue && scale.Value < 1e-6)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Scale value may not be less than 1e-6");
          return;
        }

        // The Rotation input's UseDegrees flag decides the unit; for example, 90 becomes about
        // 1.5708 radians, the unit stored on the hatch.
        if (rotation.HasValue && (((Param_Number)Params.Input[Params.IndexOfInputParam("Rotation")]).UseDegrees))
          rotation = RhinoMath.ToRadians(rotation.Value);

        if (boundary is not null)
        {
          // Only the first face's plane is tested, using the document tolerance; its normal seeds
          // the default pattern plane below.
          if (!boundary.Faces[0].TryGetPlane(out var patternPlane, DocumentTolerance()))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input boundary should be planar");
            return;
          }
          // Loops spans every loop of the brep; the outer loop becomes the hatch edge and every
          // other loop becomes a hole.
          var outBoundary = boundary.Loops.First(x => x.LoopType == BrepLoopType.Outer).To3dCurve();
          var inBoundaries = boundary.Loops.Where(x => !(x.LoopType == BrepLoopType.Outer)).Select(x => x.To3dCurve());

          // With no Plane input, a plane is built from the face normal so that its X axis is
          // horizontal where possible.
          if (!plane.HasValue)
          {
            var planeY = Vector3d.Zero;
            // If the normal has a horizontal component, X becomes that component turned 90 degrees
            // about world Z; for a normal (1,0,0) that gives X (0,1,0). A vertical normal such as
            // (0,0,1) takes the other branch and gets X (1,0,0).
            if (!planeY.EpsilonEquals(new Vector3d(patternPlane.ZAxis.X, patternPlane.ZAxis.Y, 0), RhinoMath.SqrtEpsilon))
              planeY = new Vector3d(-patternPlane.ZAxis.Y, patternPlane.ZAxis.X, 0);
            else
              planeY = new Vector3d(patternPlane.ZAxis.Z, 0, -patternPlane.ZAxis.X);

            // planeY is passed as the X direction and Z×X as the Y direction; for normal (0,0,1)
            // this gives X (1,0,0) and Y (0,1,0), the same axes as world XY, and for normal
            // (1,0,0) it gives Y (0,0,1).
            patternPlane = new Plane(patternPlane.Origin, planeY, Vector3d.CrossProduct(patternPlane.ZAxis, planeY));
            // The origin moves to the centre of the boundary's box measured in the new plane, so a
            // box from (0,0) to (10,4) puts it at plane point (5,2).
            var box = boundary.GetBoundingBox(patternPlane);
            patternPlane.Origin = patternPlane.PointAt(
              (box.Max.X + box.Min.X) * 0.5,
              (box.Max.Y + box.Min.Y) * 0.5
            );
            plane = patternPlane;
          }
          else
          {
            // A supplied plane is used as is, and the loops are projected onto it. inBoundaries is
            // deferred, so each later enumeration projects again and yields fresh curves.
            outBoundary = Curve.ProjectToPlane(outBoundary, plane.Value);
            inBoundaries = inBoundaries.Select(x => Curve.ProjectToPlane(x, plane.Value));
          }

          // ProjectToPlane can return null; one failed loop stops the whole solve.
          if (outBoundary is null || inBoundaries.Any(x => x == null))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Failed to project Boundary on the hatch plane");
            return;
          }

          // The change of basis between world XY and the hatch plane is applied to every boundary
          // curve before Hatch.Create receives them with that plane.
          var xform = Transform.ChangeBasis(Plane.WorldXY, plane.Value);
          outBoundary.Transform(xform);
          // A curve whose Transform call fails maps to null, and OfType<Curve> then drops it, so
          // Hatch.Create leaves that hole out.
          inBoundaries = inBoundaries.Select(x => x.Transform(xform) ? x : null);

          // Pattern index 0, rotation 0 and scale 1 are placeholders that the lines below
          // overwrite.
          var finalHatch = Hatch.Create(plane.Value, outBoundary, inBoundaries.OfType<Curve>(), 0, 0, 1);
          if (finalHatch != null)
          {
            // Settings from an incoming hatch carry over to the new boundary; without one, the
            // defaults are origin, rotation 0, scale 1 and pattern index -1.
            finalHatch.BasePoint = hatch?.Value?.BasePoint ?? Point3d.Origin;
            finalHatch.PatternRotation = hatch?.Value?.PatternRotation ?? 0;
            finalHatch.PatternScale = hatch?.Value?.PatternScale ?? 1;
            finalHatch.PatternIndex = hatch?.Value?.PatternIndex ?? -1;
            finalHatch.SetGradientFill(hatch?.Value?.GetGradientFill());
            // The wrapper also keeps the incoming pattern, boundary visibility and background
            // colour; without a hatch these are null, false and Color.Empty.
            hatch = new GH_Hatch(finalHatch, hatch?.Pattern)
            {
              BoundaryVisible = hatch?.BoundaryVisible ?? false,
              BackgroundColor = hatch?.BackgroundColor ?? Color.Empty
            };
          }
          else
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Input parameter Boundary is not valid for Hatch creation.");
            return;
          }
        }
        else if (hatch is not null)
        {
          // Works on a copy, so the setters below do not change the hatch held by the upstream
          // parameter.
          hatch = hatch.DuplicateHatch();
        }
        else
        {
          // Modifier inputs were given, but there is neither a boundary to build from nor a hatch
          // to change.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Assign 'Boundary' input to create a new hatch,\r\nor use the 'Hatch' input to modify an existing one.");
          return;
        }

        if (hatch is not null)
        {
          if (pattern is not null)
            hatch.Pattern = pattern;

          if (boundaryVisible.HasValue)
            hatch.BoundaryVisible = boundaryVisible.Value;

          if (backgroundColor.HasValue)
            hatch.BackgroundColor = backgroundColor.Value;

          // Pattern, visibility and background live on the wrapper and are set even when it holds
          // no hatch geometry. Scale, rotation, base point and gradient need the geometry.
          if (hatch.Value is not null)
          {
            if (scale.HasValue)
              hatch.Value.PatternScale = scale.Value;

            if (rotation.HasValue)
              hatch.Value.PatternRotation = rotation.Value;

            if (basePoint.HasValue)
              hatch.Value.BasePoint = basePoint.Value;

            // A gradient with an unset end point gets one placed on the hatch's own box.
            if (gradientFill != null)
            {
              if (!gradientFill.StartPoint.IsValid || !gradientFill.EndPoint.IsValid)
              {
                // The gradient is duplicated before filling in points, so the input object is left
                // unchanged.
                gradientFill = gradientFill.Duplicate();
                // The box is taken in the hatch plane; p0, pc and p1 are its left-middle, centre
                // and right-middle points. For a box from (0,0) to (10,4), these are (0,2), (5,2)
                // and (10,2).
                var box = hatch.Value.GetBoundingBox(hatch.Value.Plane);
                var p0 = new Point2d(box.Min.X, box.Center.Y);
                var pc = new Point2d(box.Center.X, box.Center.Y);
                var p1 = new Point2d(box.Max.X, box.Center.Y);

                // When exactly one point is unset, it goes to the centre, whatever the gradient
                // type.
                if (gradientFill.StartPoint.IsValid != gradientFill.EndPoint.IsValid)
                {
                  if (!gradientFill.StartPoint.IsValid)
                    gradientFill.StartPoint = hatch.Value.Plane.PointAt(pc.X, pc.Y);

                  if (!gradientFill.EndPoint.IsValid)
                    gradientFill.EndPoint = hatch.Value.Plane.PointAt(pc.X, pc.Y);
                }
                else
                {
                  // When both points are unset, a linear gradient runs from the left edge to the
                  // right edge, and a radial gradient runs from the centre out to the right edge.
                  // Other gradient types keep their points.
                  switch (gradientFill.GradientType)
                  {
                    case GradientType.Linear:
                    case GradientType.LinearDisabled:
                      if (!gradientFill.StartPoint.IsValid)
                        gradientFill.StartPoint = hatch.Value.Plane.PointAt(p0.X, p0.Y);

                      if (!gradientFill.EndPoint.IsValid)
                        gradientFill.EndPoint = hatch.Value.Plane.PointAt(p1.X, p1.Y);
                      break;
                    case GradientType.Radial:
                    case GradientType.RadialDisabled:
                      if (!gradientFill.StartPoint.IsValid)
                        gradientFill.StartPoint = hatch.Value.Plane.PointAt(pc.X, pc.Y);

                      if (!gradientFill.EndPoint.IsValid)
                        gradientFill.EndPoint = hatch.Value.Plane.PointAt(p1.X, p1.Y);
                      break;
                  }
                }
              }
              // Runs for every gradient input, including one whose points were already valid.
              hatch.Value.SetGradientFill(gradientFill);
            }
          }
        }
      }

      if (hatch is not null)
      {
        index = 0;
        TrySetData(DA, outputs[index++].Param.Name, () => hatch);
        // The boundary output lists the curves from Get3dCurves(true) first, then those from
        // Get3dCurves(false).
        TrySetDataList(DA, outputs[index++].Param.Name, () => hatch.Value?.Get3dCurves(true).Concat(hatch.Value.Get3dCurves(false)));
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.Value?.Plane);
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.Pattern);
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.Value?.BasePoint);
        // Converts to degrees only when the Rotation output's UseDegrees flag is set; with no
        // hatch geometry the value is NaN, not null.
        TrySetData(DA, outputs[index++].Param.Name, () => ((Param_Number)Params.Output[Params.IndexOfOutputParam("Rotation")]).UseDegrees ? RhinoMath.ToDegrees(hatch.Value?.PatternRotation ?? double.NaN) : hatch.Value?.PatternRotation ?? double.NaN);
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.Value?.PatternScale);
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.BoundaryVisible);
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.BackgroundColor);
        // The gradient is read back from the hatch, so it reflects any end points filled in above.
        TrySetData(DA, outputs[index++].Param.Name, () => hatch.Value?.GetGradientFill());
      }
    }
  }
}
