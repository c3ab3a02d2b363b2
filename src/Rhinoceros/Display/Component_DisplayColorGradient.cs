/*
 * Builds a Rhino display colour gradient from an optional existing gradient plus optional
 * overrides for start point, end point, repeat factor, type and colour stops, then outputs the
 * gradient and each of its parts. SolveInstance reads inputs in the order of the inputs array and
 * starts from the incoming gradient or a default one. It applies each supplied override, fills in
 * missing stop positions, rejects undefined gradient types and writes outputs in the order of the
 * outputs array. The wrapped variants have no enum values of their own: they are stored as a
 * negative Repeat on a reflected gradient type.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;

using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;

using Rhino.Display;
using Rhino.Geometry;

using Param_Number = Grasshopper.Kernel.Parameters.Param_Number;
using Param_Integer = Grasshopper.Kernel.Parameters.Param_Integer;
using Param_Point = Grasshopper.Kernel.Parameters.Param_Point;

using Param_Factory = Grasshopper.Rhinoceros.Display.Params.Param_DisplayColorGradient;

namespace IOComponents.Rhinoceros.Display
{
  /// <summary>
  /// Display's generic ZUI component class.
  /// </summary>
  public class Component_DisplayColorGradient : ZuiComponent
  {
    public override GH_Exposure Exposure => GH_Exposure.secondary;
    /// <summary>
    /// Grasshopper identifies the component in saved documents by this GUID, so it must not change.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{298e0adf-625a-4207-9d0f-c22212480c4c}");

    protected override Bitmap Icon => _icon24x24;
    static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("ColorGradient");

    public Component_DisplayColorGradient() : base
      (
        name: "Colour Gradient",
        nickname: "Colour Gradient",
        description: "Colour Gradient",
        category: ModuleOptions.ComponentsCategory,
        subcategory: ModuleOptions.DraftingSubcategory
      )
    { }

    #region params

    /// <summary>
    /// Input definitions, whose order fixes the order in which SolveInstance reads them; the
    /// Gradient input is the Binding one, and the others override its parts.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
      {
        new ParamDefinition
        (
          new Grasshopper.Rhinoceros.Display.Params.Param_DisplayColorGradient
          {
            Name = "Gradient",
            NickName = "G",
            Description = "Color Gradient",
            Optional = true
          },
          ParamRelevance.Binding
        ),
        new ParamDefinition
        (
          new Param_Point
          {
            Name = "Start Point",
            NickName = "S",
            Description = "Start point of the color gradient",
            Hidden = true,
            Optional = true
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Point
          {
            Name = "End Point",
            NickName = "E",
            Description = "End point of the color gradient",
            Hidden = true,
            Optional = true
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Number
          {
            Name = "Repeat",
            NickName = "R",
            Description = "Repeat factor for gradient. [1.0, ∞)",
            Optional = true
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Integer
          {
            Name = "Type",
            NickName = "T",
            Description =
              "Gradient Type:\r\n" +
              "0) Solid\r\n" +
              "1) Linear Reflected\r\n" +
              "2) Linear Wrapped\r\n" +
              "3) Radial Reflected\r\n" +
              "4) Radial Wrapped",
            Optional = true
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_DisplayColorStop
          {
            Name = "Colours",
            NickName = "C",
            Description = "The colour stops used to define the gradient",
            Access = GH_ParamAccess.list,
            Optional = true
          },
          ParamRelevance.Primary
        )
      };

    /// <summary>
    /// Output definitions mirroring the inputs; SolveInstance writes them by position, so these
    /// entries and the TrySetData calls must stay in the same order.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
      {
        new ParamDefinition
        (
          new Param_DisplayColorGradient
          {
            Name = "Gradient",
            NickName = "G",
            Description = "Color Gradient",
          },
          ParamRelevance.Binding
        ),
        new ParamDefinition
        (
          new Param_Point
          {
            Name = "Start Point",
            NickName = "S",
            Description = "Start point of the color gradient",
            Hidden = true,
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Point
          {
            Name = "End Point",
            NickName = "E",
            Description = "End point of the color gradient",
            Hidden = true,
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Number
          {
            Name = "Repeat",
            NickName = "R",
            Description = "Repeat factor for gradient.",
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Integer
          {
            Name = "Type",
            NickName = "T",
            Description =
              "Gradient Type:\r\n" +
              "0) Solid\r\n" +
              "1) Linear Reflected\r\n" +
              "2) Linear Wrapped\r\n" +
              "3) Radial Reflected\r\n" +
              "4) Radial Wrapped",
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_DisplayColorStop
          {
            Name = "Colours",
            NickName = "C",
            Description = "The colour stops used to define the gradient",
            Access = GH_ParamAccess.list
          },
          ParamRelevance.Primary
        )
      };

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    #endregion

    /// <summary>
    /// This is the method that actually does the work.
    /// </summary>
    /// <param name="DA">The DA object can be used to retrieve data from input parameters and 
    /// to store data in output parameters.</param>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Index into inputs, advanced once per read, so each TryGetData call must match the type of
      // the definition at its position.
      int a = 0;

      // Data Input
      if (!TryGetData(DA, inputs[a++].Param.Name, out ColorGradient source_grad)) return;

      // Each override is optional; a null result leaves the matching gradient property as it is
      // below.
      TryGetData(DA, inputs[a++].Param.Name, out Point3d? source_start);
      TryGetData(DA, inputs[a++].Param.Name, out Point3d? source_end);
      TryGetData(DA, inputs[a++].Param.Name, out double? source_rep);
      TryGetData(DA, inputs[a++].Param.Name, out int? source_type);
      TryGetDataList(DA, inputs[a++].Param.Name, out ColorStop[] source_stops);

      // Sanity Checks
      if (source_rep is double _e_rep && _e_rep < 1.0)
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Repeat value must be larger than 1.0");

      // Input Processing
      var wrap = source_grad?.Repeat < 0.0;
      // Wrapping is taken from the sign of the incoming Repeat before any override; with no
      // incoming gradient the lifted comparison null < 0.0 is false, so wrap starts false. The
      // fallback gradient is linear reflected with repeat 1 and unset end points.
      var attributes = source_grad ?? new ColorGradient
      {
        Repeat = 1.0,
        GradientType = GradientType.LinearReflected,
        StartPoint = Point3d.Unset,
        EndPoint = Point3d.Unset
      };

      // Type codes outside 0 to 4 match no case, so the type and wrap state of the incoming
      // gradient are kept. Codes 2 and 4 use the reflected enum value and set wrap, which becomes
      // a negative Repeat below.
      if (source_type is int _type) switch (_type)
        {
          case 0: attributes.GradientType = GradientType.Solid; wrap = false; break;
          case 1: attributes.GradientType = GradientType.LinearReflected; wrap = false; break;
          case 2: attributes.GradientType = GradientType.LinearReflected; wrap = true; break;
          case 3: attributes.GradientType = GradientType.RadialReflected; wrap = false; break;
          case 4: attributes.GradientType = GradientType.RadialReflected; wrap = true; break;
        }

      if (source_start is Point3d _start) attributes.StartPoint = _start;
      if (source_end is Point3d _end) attributes.EndPoint = _end;
      // Repeat is forced to at least 1 in magnitude and signed by wrap: input 0.5 with type 2
      // gives max(0.5, 1) × −1 = −1, while input −3 with type 1 gives 3. Without a repeat input
      // the existing magnitude is kept and only its sign follows the wrap state.
      if (source_rep is double _rep) attributes.Repeat = Math.Max(Math.Abs(_rep), 1.0) * (wrap ? -1.0 : 1.0);
      else attributes.Repeat = Math.Abs(attributes.Repeat) * (wrap ? -1.0 : 1.0);

      if (source_stops is ColorStop[] _stops)
      {
        // Stops whose Position is NaN, such as ones made by the colour stop component without a
        // position, are spaced by their index in the whole list: three such stops get 0, 0.5 and
        // 1, and a lone stop gets 0. Stops that already have a position keep it.
        for (int i = 0; i < _stops.Length; i++)
        {
          if (double.IsNaN(_stops[i].Position))
            _stops[i].Position = _stops.Length > 1 ? i * (1.0 / (_stops.Length - 1)) : 0.0;
        }
        // Stops are set only when a list was received; otherwise the stops of the incoming
        // gradient stay as they are.
        attributes.SetColorStops(_stops);
      }

      // An incoming gradient can carry a type value outside the enum; then a warning is raised and
      // no outputs are set.
      if (!Enum.IsDefined(typeof(GradientType), attributes.GradientType))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{attributes.GradientType}' is not a valid gradient type value");
        return;
      }

      // Data Output
      int o = 0;

      TrySetData(DA, outputs[o++].Param.Name, () => attributes);
      TrySetData(DA, outputs[o++].Param.Name, () => attributes.StartPoint);
      TrySetData(DA, outputs[o++].Param.Name, () => attributes.EndPoint);
      // Only the magnitude of Repeat is output; the wrap state stays encoded in the sign inside
      // the gradient itself.
      TrySetData(DA, outputs[o++].Param.Name, () => Math.Abs(attributes.Repeat));
      TrySetData(DA, outputs[o++].Param.Name, () => attributes.GradientType);
      // GetColorStops is passed as a delegate, like the lambdas above, and yields the list when
      // TrySetDataList invokes it.
      TrySetDataList(DA, outputs[o++].Param.Name, attributes.GetColorStops);
    }
  }
}
