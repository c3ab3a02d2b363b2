/*
 * Builds or edits a Rhino model linetype from optional Grasshopper inputs and reports the
 * resulting linetype's properties. SolveInstance reads the inputs in the order of the `inputs`
 * array. When any input other than Linetype carries a value, it copies the incoming linetype's
 * attributes, or starts from new attributes, overrides only the supplied fields, and converts the
 * result into a new ModelLinetype. Otherwise the incoming linetype passes straight to the outputs.
 * VariableParameterMaintenance attaches pick-lists of named values to the unit and style inputs,
 * and it finds those inputs by name.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IOComponents.Rhinoceros.Drafting
{
  public class Component_ModelLinetype : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these entries by position with a running index, so their order must
    /// match the order of the reads there. Reordering them would feed one input's data into
    /// another's variable.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelLinetype() { Name = "Linetype", NickName = "L", Description = "The Rhino model linetype", Optional = true }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String() { Name = "Name", NickName = "N", Description = "The name of the linetype", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Segments", NickName = "S", Description = $"A list of segment lengths in millimeters. Positive values are interpretted as a line. Negative values are interpretted as a gap. If left empty or undefined, the linetype will be continuous.", Optional = true, Access = GH_ParamAccess.list}, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Cap Style", NickName = "Cs", Description = $"Cap Style: \r\n{(int)LineCapStyle.Round}) Round\r\n{(int)LineCapStyle.Flat}) Flat\r\n{(int)LineCapStyle.Square}) Square", Optional = true}, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Join Style", NickName = "Js", Description = $"Join Style: \r\n{(int)LineJoinStyle.Round}) Round\r\n{(int)LineJoinStyle.Miter}) Miter\r\n{(int)LineJoinStyle.Bevel}) Bevel", Optional = true}, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Width", NickName = "W", Description = $"The linetype width when no taper points are defined", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelUnitSystem() { Name = "Width Units", NickName = "Wu", Description = $"The line width values will use these units to determine the size of the line on the screen.", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Taper Widths", NickName = "Tw", Description = $"The line width assigned to the corresponding taper position", Access = GH_ParamAccess.list, Optional = true }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number() { Name = "Taper Positions", NickName = "Tp", Description = $"The normalized position [0-1] along the length of a curve to apply the taper width", Access = GH_ParamAccess.list, Optional = true }, ParamRelevance.Secondary)
    };

    /// <summary>
    /// SolveInstance writes these ten outputs by position in this order. Taper Widths comes before
    /// Taper Positions, and they are filled from the Y and X coordinates of the taper points.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelLinetype() { Name = "Linetype", NickName = "L", Description = $"The Rhino model linetype" }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String() { Name = "Name", NickName = "N", Description = $"The name of the linetype" }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Segments", NickName = "S", Description = $"A list of segment lengths in millimeters. Positive values are interpretted as a line. Negative values are interpretted as a gap. If the parameter is empty or undefined, the line will be continuous.", Access = GH_ParamAccess.list }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Cap Style", NickName = "Cs", Description = $"Cap Style: \r\n{(int)LineCapStyle.Round}) Round\r\n{(int)LineCapStyle.Flat}) Flat\r\n{(int)LineCapStyle.Square}) Square"}, ParamRelevance.Primary),
      new ParamDefinition(new Param_Integer() { Name = "Join Style", NickName = "Js", Description = $"Join Style: \r\n{(int)LineJoinStyle.Round}) Round\r\n{(int)LineJoinStyle.Miter}) Miter\r\n{(int)LineJoinStyle.Bevel}) Bevel"}, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Width", NickName = "W", Description = $"The linetype width when no taper points are defined", Optional = true }, ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelUnitSystem() { Name = "Width Units", NickName = "Wu", Description = $"The line width values will use these units to determine the size of the line on the screen." }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Number() { Name = "Taper Widths", NickName = "Tw", Description = $"The linetype width assigned to the corresponding taper position", Access = GH_ParamAccess.list, Optional = true }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Number() { Name = "Taper Positions", NickName = "Tp", Description = $"The normalized position [0-1] along the length of a curve to apply the taper width", Access = GH_ParamAccess.list, Optional = true }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_Integer() { Name = "Scaling Style", NickName = "Ss", Description = $"Display Scaling Style: \r\n{(int)Grasshopper.Rhinoceros.Display.DisplayScalingStyle.Drafting}) Drafting (Segments are scaled acording to the viewport scale)\r\n{(int)Grasshopper.Rhinoceros.Display.DisplayScalingStyle.Model}) Model (No scaling is applied to the segments)" }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.secondary;

    public override Guid ComponentGuid => new Guid("{40abbc84-7bc1-4b05-bb32-10976d2e7157}");

    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("LinetypeAttribute");

    public Component_ModelLinetype() : base("Model Linetype", "Linetype", $"Model Linetype", ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory) { }

    /// <summary>
    /// Inputs are located by name, so a missing or renamed parameter gives an index of -1 and its
    /// branch is skipped.
    /// </summary>
    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();
      // Restricts Width Units to eight choices: screen pixels, the document's own units, and six
      // absolute units.
      var index_width_units = Params.IndexOfInputParam("Width Units");
      if (index_width_units >= 0)
        if (Params.Input[index_width_units] is Param_ModelUnitSystem param)
          param.Values = new ModelUnitSystem[]
            {
              ModelUnitSystem.Value.Pixels,
              ModelUnitSystem.Value.DocumentUnits,
              new ModelUnitSystem.Value(UnitSystem.Millimeters),
              new ModelUnitSystem.Value(UnitSystem.Centimeters),
              new ModelUnitSystem.Value(UnitSystem.Mils),
              new ModelUnitSystem.Value(UnitSystem.Inches),
              new ModelUnitSystem.Value(UnitSystem.PrinterPoints),
              new ModelUnitSystem.Value(UnitSystem.PrinterPicas)
            };
      var index_cap_style = Params.IndexOfInputParam("Cap Style");
      if (index_cap_style >= 0)
        if (Params.Input[index_cap_style] is Param_Integer param)
        {
          // Clearing first keeps repeated maintenance calls from piling up duplicate named values.
          param.ClearNamedValues();
          param.AddNamedValue("Round", (int)LineCapStyle.Round);
          param.AddNamedValue("Flat", (int)LineCapStyle.Flat);
          param.AddNamedValue("Square", (int)LineCapStyle.Square);
        }
      var index_join_style = Params.IndexOfInputParam("Join Style");
      if (index_join_style >= 0)
        if (Params.Input[index_join_style] is Param_Integer param)
        {
          param.ClearNamedValues();
          param.AddNamedValue("Round", (int)LineJoinStyle.Round);
          param.AddNamedValue("Miter", (int)LineJoinStyle.Miter);
          param.AddNamedValue("Bevel", (int)LineJoinStyle.Bevel);
        }
      var index_scaling_style = Params.IndexOfInputParam("Scaling Style");
      if (index_scaling_style >= 0)
        if (Params.Input[index_scaling_style] is Param_Integer param)
        {
          param.ClearNamedValues();
          param.AddNamedValue("Drafting", (int)Grasshopper.Rhinoceros.Display.DisplayScalingStyle.Drafting);
          param.AddNamedValue("Model", (int)Grasshopper.Rhinoceros.Display.DisplayScalingStyle.Model);
        }
    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    public override void AddedToDocument(GH_Document document)
    {
      // A parameter still named "Model Linetype" would not match the "Linetype" name that
      // SolveInstance and the outputs look up. It is renamed before the base class handles the
      // addition.
      var input_param = Params.Input.FirstOrDefault(x => x.Name == "Model Linetype");
      if (input_param != null) input_param.Name = "Linetype";
      var output_param = Params.Output.FirstOrDefault(x => x.Name == "Model Linetype");
      if (output_param != null) output_param.Name = "Linetype";
      base.AddedToDocument(document);
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var element = default(ModelLinetype);
      var index = 0;
      // A false result from either of the first two reads ends the solve with no outputs set. The
      // later reads ignore their results, and anything they don't fill stays null.
      if (!TryGetData(DA, inputs[index++].Param.Name, out element)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out string name)) return;
      TryGetDataList(DA, inputs[index++].Param.Name, out double?[] segments);
      TryGetData(DA, inputs[index++].Param.Name, out LineCapStyle? cap_style);
      TryGetData(DA, inputs[index++].Param.Name, out LineJoinStyle? join_style);
      TryGetData(DA, inputs[index++].Param.Name, out double? width);
      TryGetData(DA, inputs[index++].Param.Name, out ModelUnitSystem width_units);
      TryGetDataList(DA, inputs[index++].Param.Name, out double?[] taper_widths);
      TryGetDataList(DA, inputs[index++].Param.Name, out double?[] taper_positions);

      // An element and a string can only be reference-equal when both are null. So valid is false
      // exactly when neither a Linetype nor a Name was given, and the Linetype output is then
      // null.
      var valid = !ReferenceEquals(element, name);

      // Building happens only when AnyHasValue finds a value among the editing inputs. Otherwise
      // element reaches the outputs as it was read.
      if (AnyHasValue(name, segments, cap_style, join_style, width, width_units, taper_widths, taper_positions))
      {
        // This is only a warning, so building continues. The style and width outputs still show
        // the built values, but the Linetype output stays null because valid is false.
        if (!valid) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, @"Assign a 'Name' to create a new linetype,
or use the 'Linetype' input to modify an existing one.");

        // A rejected name stops the solve before any attributes are built.
        if (name != null && !ModelComponent.IsValidComponentName(name))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid linetype name.");
          return;
        }

        // An integer that matches no member of the enum is rejected here, because a nullable enum
        // can hold any integer value.
        if (cap_style.HasValue && !Enum.IsDefined(typeof(LineCapStyle), cap_style.Value))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{cap_style.Value}' is not a valid line cap style value");
          return;
        }

        if (join_style.HasValue && !Enum.IsDefined(typeof(LineJoinStyle), join_style.Value))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{join_style.Value}' is not a valid line join style value");
          return;
        }

        // These messages are informational only: lists longer than three entries are still
        // processed in full below.
        if (taper_positions != null && taper_positions.Length > 3) AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Only extrem Taper Positions and maximum Taper Width will be interpolated.");
        if (taper_widths?.Length > 3) AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, "Only extrem Taper Positions and maximum Taper Width will be interpolated.");

        // Starting from the existing linetype's attributes lets any field that has no input keep
        // its current value.
        var attributes = default(ModelLinetype.Attributes);
        if (element == null) attributes = new ModelLinetype.Attributes();
        else attributes = element.ToAttributes();

        if (name != null) attributes.Name = name;
        // OfType<double> drops null entries from the nullable array. For example, [5, null, -2]
        // becomes [5, -2], and an empty list gives an empty array, not null.
        if (segments != null) attributes.Segments = segments.OfType<double>().ToArray();
        if (cap_style.HasValue) attributes.CapStyle = cap_style;
        if (join_style.HasValue) attributes.JoinStyle = join_style;
        if (width_units != null) attributes.WidthUnits = width_units;

        // A plain width replaces any taper profile. Width Units falls back to document units when
        // neither the input nor the existing linetype sets it.
        if (width.HasValue)
        {
          if (!attributes.WidthUnits.HasValue) attributes.WidthUnits = ModelUnitSystem.Value.DocumentUnits;
          attributes.Width = width;
          attributes.TaperPoints = Array.Empty<Point2d>();
        }

        // This block runs after the width block, so taper inputs override the cleared taper points
        // that a Width input leaves behind.
        if (taper_positions != null || taper_widths != null)
        {
          if (!attributes.WidthUnits.HasValue) attributes.WidthUnits = ModelUnitSystem.Value.DocumentUnits;
          IEnumerable<Point2d> points = null;
          // With both lists present, each position is paired with a width, and null entries become
          // NaN coordinates.
          if (taper_positions != null && taper_widths != null)
            points = taper_positions.ZipLongest(taper_widths, (Position, Width) => new Point2d(Position ?? double.NaN, Width ?? double.NaN));
          else if (taper_widths != null)
          {
            // A single width with no positions gets one point at the middle, 0.5. Several widths
            // are spread evenly from 0 to 1: three widths land at 0, 0.5 and 1. An empty width
            // list yields no points.
            if (taper_widths.Length == 1) points = Enumerable.Repeat(new Point2d(0.5, taper_widths[0] ?? double.NaN), 1);
            else points = taper_widths.Select((Width, Index) => new Point2d(taper_widths.Length == 1 ? double.NaN : (double)Index / (taper_widths.Length - 1), Width ?? double.NaN));
          }
          // When only positions are given, points stays null, so TaperPoints is set to null.
          attributes.TaperPoints = points?.ToArray();
        }
        // ToModelData yields a new object. The `as` cast makes element null if that object is not
        // a ModelLinetype, and every output below then reports null.
        element = attributes.ToModelData() as ModelLinetype;
      }

      // The index is reset so the writes walk the `outputs` array from its first entry.
      index = 0;
      // Each value is supplied as a lambda, and the null-conditional operators turn a null element
      // into null outputs rather than an exception.
      TrySetData(DA, outputs[index++].Param.Name, () => !valid ? null : element);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.Name);
      TrySetDataList(DA, outputs[index++].Param.Name, () => element?.Segments);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.CapStyle);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.JoinStyle);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.Width);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.WidthUnits);
      // Taper widths come from the Y coordinates and positions from the X coordinates, which
      // mirrors how the points were built above.
      TrySetDataList(DA, outputs[index++].Param.Name, () => element?.TaperPoints?.Select(x => x.Y));
      TrySetDataList(DA, outputs[index++].Param.Name, () => element?.TaperPoints?.Select(x => x.X));
      // Scaling Style has no matching input, so it only reports the value held by the linetype.
      TrySetData(DA, outputs[index++].Param.Name, () => element?.ScalingStyle);
    }
  }
}
