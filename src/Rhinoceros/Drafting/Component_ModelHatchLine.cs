/*
 * Builds or edits a single hatch pattern line, then breaks it back into its parts. An optional
 * existing line supplies the starting attributes. Each start, direction, shift, offset or segments
 * input that carries a value overrides just that field, and the merged attributes then feed all
 * six outputs. Geometry stays in the XY plane: the start point loses its Z, the direction becomes
 * an angle about the Z axis, and the output direction is rebuilt as a unit vector from that angle.
 * A zero line offset is rejected when supplied and replaced by 1 when inherited.
 */
using Eto.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Rhino;
using Rhino.Geometry;
using System;
using System.Linq;

namespace IOComponents.Rhinoceros.Drafting
{
  /// <summary>
  /// 'HatchLine' of type: ModelContent
  /// </summary>
  public class Component_ModelHatchLine : ZuiComponent
  {
    /// <summary>
    /// Every input is optional. A value left null keeps the attribute taken from the Hatch Line
    /// input, or the default when that input is absent too.
    /// </summary>
    static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition(new Param_ModelHatchLine
      {
        Name = "Hatch Line",
        NickName = "L",
        Description = "The hatch pattern line.",
        Optional = true,
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Point
      {
        Name = "Start",
        NickName = "S",
        Description = "The start point of the hatch line.",
        Optional = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Vector
      {
        Name = "Direction",
        NickName = "D",
        Description = "The tangent direction of the hatch line.",
        Optional = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Shift",
        NickName = "S",
        Description = "Sets this lines 2D shift for segment repetitions. Shift of pattern over from line to line.",
        Optional = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Offset",
        NickName = "O",
        Description = "Sets this lines 2D offset for line repetitions. Distance between each time the line you are defining repeats.",
        Optional = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Segments",
        NickName = "S",
        Description = "A list of segment lengths. Positive values are interpretted as a line. Negative values are interpretted as a gap.",
        Optional = true,
        Access = GH_ParamAccess.list,
      }, ParamRelevance.Primary),
    };
    /// <summary>
    /// Outputs mirror the inputs in the same order, and SolveInstance relies on that order when it
    /// writes them with a running index.
    /// </summary>
    static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition(new Param_ModelHatchLine
      {
        Name = "Hatch Line",
        NickName = "L",
        Description = "The hatch pattern line.",
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_Point
      {
        Name = "Start",
        NickName = "S",
        Description = "The start point of the hatch line.",
        Hidden = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Vector
      {
        Name = "Direction",
        NickName = "D",
        Description = "The tangent direction of the hatch line.",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Shift",
        NickName = "S",
        Description = "Sets this lines 2D shift for segment repetitions. Shift of pattern over from line to line.",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Offset",
        NickName = "O",
        Description = "Sets this lines 2D offset for line repetitions. Distance between each time the line you are defining repeats.",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number
      {
        Name = "Segments",
        NickName = "S",
        Description = "A list of segment lengths. Positive values are interpretted as a line. Negative values are interpretted as a gap.",
        Access = GH_ParamAccess.list,
      }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

    public override Guid ComponentGuid =>
      new Guid("{3ed4d673-02f6-48f7-aa81-69587f83e201}");

    protected override System.Drawing.Bitmap Icon =>
      BitmapExtension.LoadSVG("HatchLineAttribute");

    public Component_ModelHatchLine() : base("Model Hatch Line", "Hatch Line", "Hatch Line", ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory)
    {

    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int index = 0;
      // Only a failed read of the Hatch Line input ends the solve. The other reads may leave their
      // nullable results null, which means the existing value is kept.
      if (!TryGetData(DA, inputs[index++].Param.Name, out ModelHatchLine element)) return;
      TryGetData(DA, inputs[index++].Param.Name, out Point3d? point);
      TryGetData(DA, inputs[index++].Param.Name, out Vector3d? direction);
      TryGetData(DA, inputs[index++].Param.Name, out double? shift);
      TryGetData(DA, inputs[index++].Param.Name, out double? offset);
      TryGetDataList(DA, inputs[index++].Param.Name, out double[] segments);

      // The raw input is checked so that an explicit Offset below RhinoMath.ZeroTolerance is an
      // error, rather than being silently replaced by 1 further down.
      if (offset is not null && Math.Abs(offset.Value) < RhinoMath.ZeroTolerance)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Offset value must not equal zero");
        return;
      }

      // With no Hatch Line, the attributes start from the default value and the overrides below
      // fill it in.
      var attributes = element?.ToAttributes() ?? default;

      if (point is not null)
      {
        // Only X and Y are kept: a start of (3, 4, 7) becomes Base (3, 4), and the Start output
        // later reports (3, 4, 0).
        attributes.Base = new Point2d(point.Value.X, point.Value.Y);
      }

      if (direction is not null)
      {
        // The direction is flattened to XY and measured counter-clockwise from the X axis about Z,
        // in radians, so (0, 1, 5) gives π/2 and (0, -1, 0) gives 3π/2. Its length is not kept.
        attributes.Angle = Vector3d.VectorAngle(Vector3d.XAxis, new Vector3d(direction.Value.X, direction.Value.Y, 0), Vector3d.ZAxis);
      }

      if (shift is not null)
      {
        // Shift lives in Offset.X and Offset in Offset.Y, so each override rebuilds the vector and
        // keeps the other component.
        attributes.Offset = new Vector2d(shift.Value, attributes.Offset.Y);
      }

      if (offset is not null)
      {
        attributes.Offset = new Vector2d(attributes.Offset.X, offset.Value);
      }

      // An inherited spacing below ZeroTolerance, including one never set, is replaced by 1.
      // Explicit near-zero inputs were already stopped above.
      if (Math.Abs(attributes.Offset.Y) < RhinoMath.ZeroTolerance)
      {
        attributes.Offset = new Vector2d(attributes.Offset.X, 1);
      }

      if (segments is not null)
      {
        // A supplied list replaces the existing segments entirely, with no appending or merging.
        attributes.Segments = segments;
      }

      // Outputs are written in definition order. Direction is rebuilt as the unit vector (cos,
      // sin, 0) from the stored angle, so an input of (0, 2, 0) comes back as (0, 1, 0). Shift and
      // Offset report Offset.X and Offset.Y.
      index = 0;
      TrySetData(DA, outputs[index++].Param.Name, () => attributes);
      TrySetData(DA, outputs[index++].Param.Name, () => new Point3d(attributes.Base.X, attributes.Base.Y, 0));
      TrySetData(DA, outputs[index++].Param.Name, () => new Vector3d(Math.Cos(attributes.Angle), Math.Sin(attributes.Angle), 0));
      TrySetData(DA, outputs[index++].Param.Name, () => attributes.Offset.X);
      TrySetData(DA, outputs[index++].Param.Name, () => attributes.Offset.Y);
      TrySetDataList(DA, outputs[index++].Param.Name, () => attributes.Segments);
    }
  }
}
