/*
 * Builds a unit system from an input one, optionally replacing its name and factor, and outputs
 * the result with its name and meters per unit. Inputs and outputs are read through a running
 * index over the static definition arrays, so SolveInstance relies on those arrays keeping unit
 * system, name and factor at positions 0, 1 and 2.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;

namespace IOComponents.Rhinoceros.Content
{
  public class Component_UnitSystem : ZuiComponent
  {
    public override GH_Exposure                  Exposure    => GH_Exposure.primary | GH_Exposure.obscure;
    public override Guid                         ComponentGuid => new Guid("{C14E5CC8-AA4E-48EC-B95B-39F96DD36D79}");

    protected override System.Drawing.Bitmap     Icon        => BitmapExtension.LoadSVG("UnitSystem");

    public Component_UnitSystem() : base("Unit System", "U-System", "Unit System", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    /// <summary>
    /// The unit system input defaults to meters, while name and factor are optional.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition
      (
        new Param_ModelUnitSystem()
        {
          Name = "Unit System",
          NickName = "Us",
          Description = "A unit system"
        }.SetDefaultValue(Grasshopper.Rhinoceros.ModelUnitSystem.Value.Meters)
      ),

      new ParamDefinition
      (
        new Param_String()
        {
          Name = "Name",
          NickName = "N",
          Description = "The unit system name.",
          Optional = true
        },
        ParamRelevance.Primary
      ),

      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Factor",
          NickName = "F",
          Description = "Unit factor",
          Optional = true
        },
        ParamRelevance.Primary
      )
    };

    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition
      (
        new Param_ModelUnitSystem()
        {
          Name = "Unit System",
          NickName = "Us",
          Description = "A unit system"
        }
      ),

      new ParamDefinition
      (
        new Param_String()
        {
          Name = "Name",
          NickName = "N",
          Description = "The unit system name."
        },
        ParamRelevance.Primary
      ),

      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Meters",
          NickName = "M",
          Description = "Meters per unit"
        },
        ParamRelevance.Primary
      )
    };

    protected override ParamDefinition[] Inputs => inputs;

    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var index = 0;
      // Without a unit system the solve ends before any output is set.
      if (!TryGetData<ModelUnitSystem>(DA, inputs[index++].Param.Name, out var unitSystem))
        return;

      var name = default(string);
      TryGetData(DA, inputs[index++].Param.Name, out name);

      // Factor is nullable so that the lack of a factor can be tested along with the name below.
      var factor = default(double?);
      TryGetData(DA, inputs[index++].Param.Name, out factor);

      // A new value is built only when at least one override is given; otherwise the input unit
      // system passes through unchanged.
      if (name is not null || factor is not null)
        unitSystem = new ModelUnitSystem.Value(unitSystem, name, factor);

      // The index is reset so that outputs are set in the same order: unit system, name, then
      // meters per unit.
      index = 0;
      TrySetData(DA, outputs[index++].Param.Name, () => unitSystem);
      // The null-conditional gives a null name and factor when unitSystem is null.
      TrySetData(DA, outputs[index++].Param.Name, () => unitSystem?.Name);
      TrySetData(DA, outputs[index++].Param.Name, () => unitSystem?.MetersPerUnit);
    }
  }
}
