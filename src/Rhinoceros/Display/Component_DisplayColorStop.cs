/*
 * Builds or edits a single gradient colour stop from an optional existing stop plus optional
 * colour and position overrides, and outputs the stop along with its colour and position. A stop
 * made from scratch uses Color.Empty and NaN as unset markers; those markers are output as nulls,
 * and a NaN position is left for the gradient component to replace with an evenly spaced one.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;

using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;

using Rhino.Display;

using Param_Number = Grasshopper.Kernel.Parameters.Param_Number;
using Param_Colour = Grasshopper.Kernel.Parameters.Param_Colour;

using Param_Factory = Grasshopper.Rhinoceros.Display.Params.Param_DisplayColorStop;

namespace IOComponents.Rhinoceros.Display
{
  /// <summary>
  /// Display's generic ZUI component class.
  /// </summary>
  public class Component_DisplayColorStop : ZuiComponent
  {
    protected override Bitmap Icon => BitmapExtension.LoadSVG("ColorStop");
    /// <summary>
    /// The hidden flag keeps the component off the toolbar while it still loads where already
    /// placed in a document.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{f0d3ee56-9425-4417-a39e-1b08327ef6a4}");

    public Component_DisplayColorStop() : base
      (
        name: "Gradient Colour Stop",
        nickname: "Colour Stop",
        description: "Gradient Colour Stop",
        category: ModuleOptions.ComponentsCategory,
        subcategory: ModuleOptions.DraftingSubcategory
      )
    { }

    #region params

    /// <summary>
    /// Inputs are read by position in SolveInstance, so this order and the read order must match.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
      {
        new ParamDefinition
        (
          new Param_DisplayColorStop
          {
            Name = "Color Stop",
            NickName = "S",
            Description = "Color Stop is defined by a color at a given parameter",
            Optional = true
          },
          ParamRelevance.Binding
        ),
        new ParamDefinition
        (
          new Param_Colour
          {
            Name = "Colour",
            NickName = "C",
            Description = "Colour",
            Optional = true
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Number
          {
            Name = "Position",
            NickName = "P",
            Description = "Numeric parameter of the colour [0.0..1.0]",
            Optional = true
          },
          ParamRelevance.Primary
        )
      };

    /// <summary>
    /// Outputs mirror the inputs and are written by SolveInstance in this order.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
      {
        new ParamDefinition
        (
          new Param_DisplayColorStop
          {
            Name = "Color Stop",
            NickName = "S",
            Description = "Color Stop is defined by a color at a given parameter"
          },
          ParamRelevance.Binding
        ),
        new ParamDefinition
        (
          new Param_Colour
          {
            Name = "Colour",
            NickName = "C",
            Description = "Colour"
          },
          ParamRelevance.Primary
        ),
        new ParamDefinition
        (
          new Param_Number
          {
            Name = "Position",
            NickName = "P",
            Description = "Numeric parameter of the colour [0.0..1.0]"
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
      int a = 0;

      // Data Input
      if (!TryGetData(DA, inputs[a++].Param.Name, out ColorStop? source)) return;
      // Colour and position are optional overrides applied on top of the incoming stop or the
      // default one.
      TryGetData(DA, inputs[a++].Param.Name, out Color? source_col);
      TryGetData(DA, inputs[a++].Param.Name, out double? source_pos);

      // Input Processing
      var attributes = source ?? new ColorStop { Color = Color.Empty, Position = double.NaN };

      // Only supplied values are written, so an absent override keeps the colour or position the
      // stop already had.
      if (source_col is Color _col) attributes.Color = _col;
      // Positions are clamped into the gradient's [0, 1] domain: 1.4 becomes 1.0 and −0.2 becomes
      // 0.0.
      if (source_pos is double _pos) attributes.Position = Rhino.RhinoMath.Clamp(_pos, 0.0, 1.0);

      // Data Output
      int o = 0;

      TrySetData(DA, outputs[o++].Param.Name, () => attributes);
      // Color.Empty marks an unset colour, so it is output as null rather than as an empty colour.
      TrySetData(DA, outputs[o++].Param.Name, () => !(attributes.Color.IsEmpty) ?
                                                     new Color?(attributes.Color) :
                                                     null);
      // NaN marks an unset position and is output as null, while the stop output itself still
      // carries NaN for the gradient component to space evenly.
      TrySetData(DA, outputs[o++].Param.Name, () => !(double.IsNaN(attributes.Position)) ?
                                                     new double?(attributes.Position) :
                                                     null);
    }
  }
}
