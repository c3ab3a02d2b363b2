/*
 * Combines an optional incoming visibility value with hidden, locked and page-viewport overrides,
 * then outputs the merged value and each of its fields. Inputs are read by position over the input
 * table, and each input that carries data overrides one field. The results are then written by
 * position over the output table, so both tables must keep the order the reads and writes use.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;

namespace IOComponents.Rhinoceros.Objects
{
  public class Component_ObjectVisibilityAttributes : ZuiComponent
  {
    /// <summary>
    /// Loaded once for the type and shared by every instance through the Icon property.
    /// </summary>
    private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("VisibilityAttribute");

    /// <summary>
    /// Read by position in SolveInstance. Visibility must stay first because only its read can stop
    /// the solve.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(
        new Param_ObjectVisibility()
        {
          Name = "Visibility",
          NickName = "V",
          Description = "Visibility",
          Optional = true
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Hidden",
          NickName = "H",
          Description = "Hidden",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Locked",
          NickName = "L",
          Description = "Locked",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Param_ModelPageViewport()
        {
          Name = "Page",
          NickName = "P",
          Description = "Page layout",
          Optional = true
        },
        ParamRelevance.Secondary
      ),
    };

    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(
        new Param_ObjectVisibility()
        {
          Name = "Visibility",
          NickName = "V",
          Description = "Visibility"
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Hidden",
          NickName = "H",
          Description = "Hidden"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Grasshopper.Kernel.Parameters.Param_Boolean()
        {
          Name = "Locked",
          NickName = "L",
          Description = "Locked"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition(
        new Param_ModelPageViewport()
        {
          Name = "Page",
          NickName = "P",
          Description = "Page layout"
        },
        ParamRelevance.Secondary
      ),
    };

    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{e5b96cc1-4843-4ef2-9a5f-f7eba9146d81}");
    protected override Bitmap Icon => _icon24x24;

    public Component_ObjectVisibilityAttributes()
    : base("Visibility Attributes", "Visibility", "Object visibility attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectVisibilityAttributes)
    {}

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;

      // If the Visibility read reports failure, the solve returns with no outputs set.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectVisibility visibility)) { return; }
      TryGetData(DA, inputs[i++].Param.Name, out bool? hidden);
      TryGetData(DA, inputs[i++].Param.Name, out bool? locked);
      TryGetData(DA, inputs[i++].Param.Name, out ModelPageViewport pageViewport);

      // Begins from the incoming attributes, or from the type's default when none arrived. Each
      // non-null input then overrides one field: an incoming hidden object with H set to false
      // comes out with Hidden false, while leaving H unset keeps it hidden.
      var value = visibility?.ToAttributes() ?? default;
      if (hidden != null) value.Hidden = hidden;
      if (locked != null) value.Locked = locked;
      if (pageViewport != null) value.Viewport = pageViewport;

      // Reset so the outputs table is walked from its first entry.
      i = 0;

      // The merged value goes out first, then each field, so outputs reflect the overrides.
      TrySetData(DA, outputs[i++].Param.Name, () => value);
      TrySetData(DA, outputs[i++].Param.Name, () => value.Hidden);
      TrySetData(DA, outputs[i++].Param.Name, () => value.Locked);
      // The as cast outputs null whenever the stored viewport is not a ModelPageViewport.
      TrySetData(DA, outputs[i++].Param.Name, () => value.Viewport as ModelPageViewport);
    }
  }
}
