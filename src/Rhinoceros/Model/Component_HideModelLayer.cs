/*
 * Sets whether a layer value is hidden in model viewports and on new details, and reports the
 * resulting flags. SolveInstance reads the inputs in the order of the inputs array, and when the
 * component has more than one input parameter it rebuilds the layer from its attributes with the
 * given flags replaced. Flags left unset keep the layer's existing values, and the three outputs
 * are filled in the order of the outputs array.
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
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Model
{
  public class Component_HideModelLayer : ZuiComponent
  {
    /// <summary>
    /// Entries are read by position in SolveInstance, so their order must match the sequence of
    /// TryGetData calls.
    /// </summary>
    static readonly ParamDefinition[] inputs = {
      new ParamDefinition(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Model Layer" }),
      new ParamDefinition(new Param_Boolean { Name = "Model", NickName = "M", Description = "Defines if the input layer(s) is hidden in the model", Optional = true }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "New Detail", NickName = "D", Description = "Defines if the input layer(s) is hidden on new details", Optional = true }, rel: ParamRelevance.Primary)
    };

    static readonly ParamDefinition[] outputs = {
      new ParamDefinition(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Model Layer" }),
      new ParamDefinition(new Param_Boolean { Name = "Model", NickName = "M", Description = "Defines if the input layer(s) is hidden in the model" }, rel: ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean { Name = "New Detail", NickName = "D", Description = "Defines if the input layer(s) is hidden on new details" }, rel: ParamRelevance.Primary)
    };


    /// <inheritdoc/>
    public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

    /// <inheritdoc/>
    public override Guid ComponentGuid => new Guid("{9EE31BA5-81A6-4F94-B256-7383F66A33AB}");

    /// <inheritdoc/>
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("VisibilityAttribute");


    /// <summary>
    /// Initializes a new component.
    /// </summary>
    public Component_HideModelLayer()
    : base("Hide Model Layer", nickname: "L-Hide", description: "Defines layer visibility for model viewports and new details.", category: ModuleOptions.ComponentsCategory, subcategory: ModuleOptions.ModelSubcategory)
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
      // Without a layer the solve ends and no outputs are set.
      if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out ModelLayer layer))
        return;

      // A null flag means the input held no value, and the layer's current setting is kept.
      TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? hiddenOnModel);
      TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? hiddenOnDetail);

      // SOLVE
      if (Params.Input.Count > 1)
      {
        // Runs only when inputs beyond Layer exist; for example Model = true with New Detail empty
        // yields a copy hidden in the model whose new-detail setting is unchanged.
        ModelLayer.Attributes nLayerAttributes = layer.ToAttributes();
        if (hiddenOnModel != null)
          nLayerAttributes.HiddenOnModel = hiddenOnModel;
        if (hiddenOnDetail != null)
          nLayerAttributes.HiddenOnNewDetail = hiddenOnDetail;

        // The as cast gives null if the rebuilt data is not a ModelLayer, which the
        // null-conditional outputs below tolerate.
        layer = nLayerAttributes.ToModelData() as ModelLayer;
      }

      // SET DATA
      int outputIndex = 0;
      TrySetData(DA, outputs[outputIndex++].Param.Name, () => layer);
      TrySetData(DA, outputs[outputIndex++].Param.Name, () => layer?.HiddenOnModel);
      TrySetData(DA, outputs[outputIndex++].Param.Name, () => layer?.HiddenOnNewDetail);
    }
  }
}
