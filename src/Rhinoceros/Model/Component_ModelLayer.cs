/*
 * Creates a new layer value or modifies an incoming one from optional property inputs, then breaks
 * the result back out into its properties. SolveInstance reads the inputs in array order. If any
 * property input holds a value, it starts from the incoming layer's attributes or from blank
 * attributes, replaces only the supplied properties and rebuilds a layer from them. Without any
 * property value the incoming layer passes through unchanged. The outputs are then filled in the
 * order of the outputs array, and the Layer output is left null when neither a layer nor a name
 * was given.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;

using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Model
{
  public class Component_ModelLayer : ZuiComponent
  {
    /// <summary>
    /// Entries are read by position in SolveInstance, so reordering them requires reordering the
    /// reads; the same holds for the outputs array and the writes.
    /// </summary>
    static readonly ParamDefinition[] inputs = {
      new ParamDefinition(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Model Layer definition", Optional = true }),
      new ParamDefinition(new Param_String { Name = "Name", NickName = "N", Description = "Layer name", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "Hidden", NickName = "H", Description = "Hidden", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "Locked", NickName = "Lc", Description = "Locked", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour { Name = "Display Colour", NickName = "Dc", Description = "Display Colour", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelRenderMaterial { Name = "Material", NickName = "M", Description = "Layer Material", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelLinetype { Name = "Linetype", NickName = "Lt", Description = "Linetype", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour { Name = "Print Colour", NickName = "Pc", Description = "Layer Print Colour", Optional = true }, rel: ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelLineWidth { Name = "Print Width", NickName = "Pw", Description = "Layer Print Width", Optional = true }, rel: ParamRelevance.Secondary)
    };

    static readonly ParamDefinition[] outputs = {
      new ParamDefinition(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Model Layer definition" }),
      new ParamDefinition(new Param_String { Name = "Name", NickName = "N", Description = "Layer name" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "Hidden", NickName = "H", Description = "Hidden" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "Locked", NickName = "Lc", Description = "Locked" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour { Name = "Display Colour", NickName = "Dc", Description = "Display Colour" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelRenderMaterial { Name = "Material", NickName = "M", Description = "Layer Material" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelLinetype { Name = "Linetype", NickName = "Lt", Description = "Linetype" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Colour { Name = "Print Colour", NickName = "Pc", Description = "Layer Print Colour" }, rel: ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelLineWidth { Name = "Print Width", NickName = "Pw", Description = "Layer Print Width" }, rel: ParamRelevance.Secondary)
    };


    /// <inheritdoc/>
    public override GH_Exposure Exposure => GH_Exposure.secondary;

    /// <inheritdoc/>
    public override Guid ComponentGuid => new Guid("{b4610792-5911-4b2e-b564-724d9b5b1494}");

    /// <inheritdoc/>
    protected override System.Drawing.Bitmap Icon => Properties.Resources.LayerAttributes_24x24;


    /// <summary>
    /// Initializes a new component.
    /// </summary>
    public Component_ModelLayer()
    : base("Model Layer", nickname: "Layer", description: "Model Layer", category: ModuleOptions.ComponentsCategory, subcategory: ModuleOptions.ModelSubcategory)
    { }


    /// <inheritdoc/>
    protected override ParamDefinition[] Inputs => inputs;

    /// <inheritdoc/>
    protected override ParamDefinition[] Outputs => outputs;


    /// <inheritdoc/>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // GET DATA
      int inputIndex = 0;
      // A false result from reading Layer or Name ends the solve with no outputs.
      if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out ModelLayer inLayer))
        return;

      if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out string name))
        return;
      // The result counts as valid only if it modifies an incoming layer or is named; for example
      // Hidden = true alone gives an unnamed layer that is not passed to the Layer output.
      bool valid = inLayer is object || name is object;

      TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? hidden);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? locked);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out Color? displayColour);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out ModelRenderMaterial material);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out ModelLinetype linetype);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out Color? printColour);
      // Each nullable value is null when its input held nothing, which the checks below treat as
      // leaving that property unchanged.
      TryGetData(DA, inputs[inputIndex++].Param.Name, out double? printWidth);

      // SOLVE
      if (ZuiComponent.AnyHasValue(name, hidden, locked, displayColour, material, linetype, printColour, printWidth))
      {
        // A missing layer and name only raise a remark; building continues from blank attributes
        // so the property outputs still report values.
        if (!valid)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"Assign a 'Name' to create a new layer,\r\nor use the '{inputs[0].Param.Name}' input to modify an existing one.");
        // An invalid name stops the solve with an error and no outputs.
        if (name != null && !ModelComponent.IsValidComponentName(name))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid layer name.");
          return;
        }

        // Copying the incoming layer's attributes keeps every property that is not overridden
        // below.
        ModelLayer.Attributes outAttributes = inLayer?.ToAttributes() ?? new ModelLayer.Attributes();

        if (name != null)
          outAttributes.Name = name;

        // Example: an incoming layer with only Locked = true supplied comes out as a copy that is
        // locked and otherwise identical.
        if (hidden.HasValue)
          outAttributes.Hidden = hidden;
        if (locked.HasValue)
          outAttributes.Locked = locked;
        if (displayColour.HasValue)
          outAttributes.DisplayColor = displayColour;
        if (material != null)
          outAttributes.Material = material;
        if (linetype != null)
          outAttributes.Linetype = linetype;
        if (printColour.HasValue)
          outAttributes.DraftingColor = printColour;
        if (printWidth.HasValue)
          outAttributes.LineWeight = printWidth;

        // The as cast gives null if the rebuilt data is not a ModelLayer, in which case the check
        // below sets no outputs.
        inLayer = outAttributes.ToModelData() as ModelLayer;
      }

      // SET DATA
      if (inLayer != null)
      {
        // Reached only with a layer, either the incoming one or the rebuilt one, so the property
        // reads that follow need no null check.
        int outputIndex = 0;
        // The layer itself is withheld when neither a layer nor a name was given, while its
        // properties are still reported.
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => valid ? inLayer : null);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer?.Name);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.Hidden);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.Locked);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.DisplayColor);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.Material);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.Linetype);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.DraftingColor);
        TrySetData(DA, outputs[outputIndex++].Param.Name, () => inLayer.LineWeight);
      }
    }
  }
}
