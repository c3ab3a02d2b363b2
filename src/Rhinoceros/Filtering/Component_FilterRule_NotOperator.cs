/*
 * Turns one filter predicate into its negation. SolveInstance reads the single input and ends
 * without output if the read fails or the predicate is null. Otherwise it sets the output to
 * whatever the predicate's Negate method returns, so the negated behaviour and its description
 * come from GH_Predicate.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;

namespace IOComponents.Rhinoceros.Filtering
{
  public class Component_FilterRule_NotOperator : ZuiComponent
  {
    private static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filter",
        NickName = "F",
        Description = "The filter to negate"
      })
    };

    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Not Filter",
        NickName = "N",
        Description = "A combined filter that determine if input Filter does not pass"
      }),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{D7F090C3-F5C5-42FF-801B-19A4C2CD9274}");
    protected override Bitmap Icon => Resources.FilterRules_NotOperator_24x24;

    public Component_FilterRule_NotOperator() : base
    (
      "Logical Not Filter",
      "Not",
      "Create a filter as the logical NOT of another.",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ContentSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (!TryGetData(DA, inputs[0].Param.Name, out GH_Predicate rule)) return;

      // The object cast makes this a reference null check, and a null input leaves the output
      // unset.
      if ((object)rule == null)
        return;

      int o = 0;

      // The builder calls Negate on the captured input rather than wrapping it in a new delegate
      // here.
      TrySetData(DA, outputs[o++].Param.Name, () =>
      {
        return rule.Negate();
      });
    }
  }
}
