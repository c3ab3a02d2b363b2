/*
 * Builds or edits an object render material from an optional incoming value, a material-source
 * integer and a model material, then outputs the result and its two fields. When either the source
 * or the model material is supplied, a new value is assembled from those two alone. Otherwise the
 * incoming value passes through unchanged. A source outside the defined enumeration stops the
 * solve with a warning before anything is output.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Objects
{
  public class Component_ObjectRenderMaterial : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these by position, so their order must match its sequence of TryGetData
    /// calls.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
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
        new Grasshopper.Kernel.Parameters.Param_Integer()
        {
          Name = "Source",
          NickName = "S",
          Description =
            "Material Source:\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromLayer}) By Layer\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromObject}) By Object\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromParent}) By Parent",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Param_ModelRenderMaterial()
        {
          Name = "Material",
          NickName = "M",
          Description = "Model Material",
          Optional = true
        },
        ParamRelevance.Primary
      ),
    };
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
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
        new Grasshopper.Kernel.Parameters.Param_Integer()
        {
          Name = "Source",
          NickName = "S",
          Description =
            "Material Source:\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromLayer}) By Layer\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromObject}) By Object\r\n" +
            $"{(int)ObjectMaterialSource.MaterialFromParent}) By Parent"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Param_ModelRenderMaterial()
        {
          Name = "Material",
          NickName = "M",
          Description = "Model Material"
        },
        ParamRelevance.Primary
      ),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary;
    public override Guid ComponentGuid => new Guid("{2846E179-728A-4146-B0CE-A33E7D591873}");
    protected override Bitmap Icon => Properties.Resources.ObjectRenderMaterial_24x24;

    public Component_ObjectRenderMaterial()
    : base("Render Material", "Object Material", "Object render material attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectRenderAttributes)
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// After the base maintenance, this repopulates the Source input's named values so the three
    /// sources can be picked by name. Clearing first means each call rebuilds the list from
    /// scratch.
    /// </summary>
    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();

      // Update Modes
      var index = Params.IndexOfInputParam("Source");
      // The lookup checks both name and type, so the step is skipped when no integer input named
      // Source exists.
      if (index >= 0 && Params.Input[index] is Grasshopper.Kernel.Parameters.Param_Integer sourceParam)
      {
        sourceParam.ClearNamedValues();
        sourceParam.AddNamedValue("By Layer", (int) ObjectMaterialSource.MaterialFromLayer);
        sourceParam.AddNamedValue("By Parent", (int) ObjectMaterialSource.MaterialFromParent);
        sourceParam.AddNamedValue("By Object", (int) ObjectMaterialSource.MaterialFromObject);
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;

      // A failed read of the first input ends the solve with no outputs. The other two reads are
      // optional, and null means not supplied.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectRenderMaterial renderMaterial)) { return; }
      TryGetData(DA, inputs[i++].Param.Name, out ObjectMaterialSource? source);
      TryGetData(DA, inputs[i++].Param.Name, out ModelRenderMaterial modelMaterial);

      // Flatten to Value
      if (source != null || modelMaterial != null)
      {
        // This replaces the incoming value outright rather than merging into it. A missing source
        // defaults to MaterialFromObject and a missing material to ModelRenderMaterial.Default. So
        // supplying only M alongside an incoming by-layer material yields a by-object result.
        renderMaterial = (ObjectRenderMaterial) new ObjectRenderMaterial.Value(
          source ?? ObjectMaterialSource.MaterialFromObject,
          modelMaterial ?? ModelRenderMaterial.Default
        );
      }

      // An enum variable can hold an integer with no named member. An undefined Source is
      // therefore reported, and the solve returns before any output is set.
      if (renderMaterial != null && !Enum.IsDefined(typeof(ObjectMaterialSource), renderMaterial.Source))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{renderMaterial.Source}' is not a valid drafting material source value");
        return;
      }

      // Reset so the outputs table is walked positionally from its start.
      i = 0;

      TrySetData(DA, outputs[i++].Param.Name, () => renderMaterial);
      // The null-conditional access leaves the Source and Material outputs null when no material
      // was supplied at all.
      TrySetData(DA, outputs[i++].Param.Name, () => renderMaterial?.Source);
      TrySetData(DA, outputs[i++].Param.Name, () => renderMaterial?.Material);
    }
  }
}
