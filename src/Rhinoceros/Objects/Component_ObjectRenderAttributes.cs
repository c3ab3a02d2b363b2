/*
 * Builds object render attributes from an optional incoming Render value, then overrides single
 * fields with whichever of the material, shadow and meshing inputs carry data. It outputs the
 * combined value and also each of its fields. SolveInstance reads and writes parameters by walking
 * the static input and output tables in order with a shared index. The table order and the
 * read/write order must therefore stay in step.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;

namespace IOComponents.Rhinoceros.Objects
{
  public class Component_ObjectRenderAttributes : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these by position. Render must stay first, and the others must keep the
    /// same order as their TryGetData calls.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(
        new Param_ObjectRender()
        {
          Name = "Render",
          NickName = "R",
          Description = "Object Render Attributes",
          Optional = true
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition(
        new Param_ObjectRenderMaterial()
        {
          Name = "Object Material",
          NickName = "Om",
          Description = "Object Render Material",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Casts Shadows",
          NickName = "Cs",
          Description = "Casts Shadows",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Receives Shadows",
          NickName = "Rs",
          Description = "Receives Shadows",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Rhinoceros.Params.Param_ModelMeshingParameters()
        {
          Name = "Mesh Settings",
          NickName = "Ms",
          Description = "Meshing Parameters",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
    };
    /// <summary>
    /// Mirrors the inputs so each field can also be passed out on its own; SolveInstance writes
    /// these in exactly this order.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(
        new Param_ObjectRender()
        {
          Name = "Render",
          NickName = "R",
          Description = "Object Render Attributes"
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition(
        new Param_ObjectRenderMaterial()
        {
          Name = "Object Material",
          NickName = "Om",
          Description = "Object Render Material"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Casts Shadows",
          NickName = "Cs",
          Description = "Casts Shadows"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Receives Shadows",
          NickName = "Rs",
          Description = "Receives Shadows"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Rhinoceros.Params.Param_ModelMeshingParameters()
        {
          Name = "Mesh Settings",
          NickName = "Ms",
          Description = "Meshing Parameters"
        },
        ParamRelevance.Secondary
      ),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary;
    public override Guid ComponentGuid => new Guid("{6c814c77-ec1b-44d6-bf5a-e637d4b34256}");
    protected override Bitmap Icon => Properties.Resources.RenderAttributes_24x24;

    public Component_ObjectRenderAttributes()
    : base("Render Attributes", "Render", "Object render attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectRenderAttributes)
    {}

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // The index walks the inputs table, and each increment moves to the next parameter name.
      // Reordering the reads without reordering the table would fetch the wrong parameter.
      int i = 0;

      // Only the Render read can stop the solve: if it reports failure, no output is set. The
      // later reads go unchecked, so a null result means the input supplied nothing.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectRender renderAttributes)) { return; }
      TryGetData(DA, inputs[i++].Param.Name, out ObjectRenderMaterial material);
      TryGetData(DA, inputs[i++].Param.Name, out bool? castsShadows);
      TryGetData(DA, inputs[i++].Param.Name, out bool? receivesShadows);
      TryGetData(DA, inputs[i++].Param.Name, out Grasshopper.Rhinoceros.ModelMeshingParameters meshingParameters);

      // Starts from the incoming attributes, or from the attribute type's default when no Render
      // value arrived.
      var value = renderAttributes?.ToAttributes() ?? default;
      // Each override applies only when its input produced a value, so unset inputs keep the
      // incoming field. For example, an incoming CastsShadows of true stays true with Cs unset and
      // becomes false with Cs false.
      if (material != null) value.Material = (ObjectRenderMaterial.Value) material;
      if (castsShadows != null) value.CastsShadows = castsShadows;
      if (receivesShadows != null) value.ReceivesShadows = receivesShadows;
      if (meshingParameters != null) value.MeshingParameters = meshingParameters;

      // Reset so the same positional walk runs over the outputs table.
      i = 0;

      // The merged value goes out first, then its fields, so downstream components see the values
      // after overrides rather than the raw inputs.
      TrySetData(DA, outputs[i++].Param.Name, () => value);
      TrySetData(DA, outputs[i++].Param.Name, () => value.Material);
      TrySetData(DA, outputs[i++].Param.Name, () => value.CastsShadows);
      TrySetData(DA, outputs[i++].Param.Name, () => value.ReceivesShadows);
      TrySetData(DA, outputs[i++].Param.Name, () => value.MeshingParameters);
    }
  }
}
