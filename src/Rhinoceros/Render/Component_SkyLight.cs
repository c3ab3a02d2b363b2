/*
 * Builds or edits a Rhino render skylight from an optional incoming skylight and optional Enabled,
 * Custom Environment and Environment inputs, then outputs the resulting skylight along with those
 * three properties. The static input and output arrays are read in order by a running index in
 * SolveInstance, so their order must match the order of the reads and writes there. An input left
 * empty keeps the matching property of the incoming skylight.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;

using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;

using IOComponents.Properties;

namespace IOComponents.Rhinoceros.Render
{
  public class Component_SkyLight : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these entries by position (0 skylight, 1 enabled, 2 custom environment,
    /// 3 environment), so reordering them changes which value goes where.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelContent
      {
        Name = "Skylight",
        NickName = "Sk",
        Description = "The Rhino skylight",
        Optional = true,
        Access = GH_ParamAccess.item
      }),
      new ParamDefinition(new Param_Boolean
      {
        Name = "Enabled",
        NickName = "E",
        Description = "Defines if the skylight is turned on (True) or off (False)",
        Optional = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean
      {
        Name = "Custom Environment",
        NickName = "Ce",
        Description = "Defines if the skylight uses a custom environment for reflections.",
        Optional = true
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelRenderEnvironment
      {
        Name = "Environment",
        NickName = "Ev",
        Description = "Skylight Environment",
        Optional = true
      }, ParamRelevance.Primary),
    };

    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelContent
      {
        Name = "Skylight",
        NickName = "Sk",
        Description = "The Rhino skylight",
        Access = GH_ParamAccess.item
      }),
      new ParamDefinition(new Param_Boolean
      {
        Name = "Enabled",
        NickName = "E",
        Description = "Defines if the skylight is turned on (True) or off (False)",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_Boolean
      {
        Name = "Custom Environment",
        NickName = "Ce",
        Description = "Defines if the skylight uses a custom environment for reflections.",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_ModelRenderEnvironment
      {
        Name = "Environment",
        NickName = "Ev",
        Description = "Skylight Environment",
      }, ParamRelevance.Primary),
    };


    public override GH_Exposure Exposure => GH_Exposure.octonary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid("{727c2d89-4fde-4fac-b30d-340f84ffa0d1}");

    protected override Bitmap Icon => Resources.SkyLight_24x24;

    public Component_SkyLight()
    : base
    (
      "Skylight",
      "Skylight",
      "The Rhino skylight",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.SceneSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Without a Rhino document behind the Grasshopper document, the solve ends before setting
      // any output.
      var doc = OnPingDocument()?.RhinoDocument;
      if (doc is null)
        return;

      int index = 0;

      // A false return from any read ends the solve with the outputs left unset.
      if (!TryGetData<ModelRenderSkylight>(DA, inputs[index++].Param.Name, out var skylight))
      {
        return;
      }

      if (!TryGetData<bool>(DA, inputs[index++].Param.Name, out bool? en))
      {
        return;
      }

      if (!TryGetData<bool>(DA, inputs[index++].Param.Name, out bool? ce))
      {
        return;
      }

      if (!TryGetData<ModelRenderEnvironment>(DA, inputs[index++].Param.Name, out var ev))
      {
        return;
      }


      // When all three overrides are null, the incoming skylight (possibly null) passes to the
      // outputs unchanged.
      if (en is not null || ce is not null || ev is not null)
      {
        // With no incoming skylight, default attributes are the base. For example, Enabled=true
        // alone yields a new skylight with default settings and Enabled set to true.
        var attr = skylight?.ToAttributes() ?? new ModelRenderSkylight.Attributes();
        if(en is not null)
          attr.Enabled = en.Value;
        if(ce is not null)
          attr.EnvironmentOverride = ce.Value;
        if (ev is not null)
          attr.Environment = ev;
        // The `as` cast gives null if the built model data is not a ModelRenderSkylight, and every
        // output then becomes null.
        skylight = attr.ToModelData() as ModelRenderSkylight;
      }

      // Resets the counter so the writes follow the order of the outputs array.
      index = 0;
      TrySetData(DA, outputs[index++].Param.Name, () => skylight);
      // The null-conditional access makes each property output null when there is no skylight.
      TrySetData(DA, outputs[index++].Param.Name, () => skylight?.Enabled);
      TrySetData(DA, outputs[index++].Param.Name, () => skylight?.EnvironmentOverride);
      TrySetData(DA, outputs[index++].Param.Name, () => skylight?.Environment);
    }
  }
}
