/*
 * Combines two filter predicates into one that passes an object when either of them passes it.
 * SolveInstance reads both inputs and ends without output if either read fails or either predicate
 * is null. It then builds a predicate that keeps both inputs and a description joining theirs with
 * a pipe.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;

namespace IOComponents.Rhinoceros.Filtering
{
  public class Component_FilterRule_OrOperator : ZuiComponent
  {
    private static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filter A",
        NickName = "A",
        Description = "The first filter"
      }, ParamRelevance.Binding),

      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filter B",
        NickName = "B",
        Description = "The second filter"
      }, ParamRelevance.Binding)
    };

    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filter",
        NickName = "F",
        Description = "A combined filter that determine if Filter A or Filter B pass"
      }, ParamRelevance.Binding),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{488c5ae8-f802-4994-b1d1-31a467a77399}");
    protected override Bitmap Icon => Resources.FilterRules_OrOperator_24x24;

    public Component_FilterRule_OrOperator() : base
    (
      "Logical Or Filter",
      "Or",
      "Combine two filters together using a logical OR operator.",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ContentSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Both filters are required, so failing to read either ends the solve.
      if (!TryGetData(DA, inputs[0].Param.Name, out GH_Predicate rule1)) return;
      if (!TryGetData(DA, inputs[1].Param.Name, out GH_Predicate rule2)) return;

      // A null on either side leaves the output unset, so the combined filter never runs with only
      // one operand.
      if ((object)rule1 == null || (object)rule2 == null)
        return;

      int o = 0;

      TrySetData(DA, outputs[o++].Param.Name, () =>
      {
        // The description wraps each input's description in parentheses around a pipe;
        // descriptions a and b give "(a) | (b)".
        return new GH_Predicate(x =>
        {
          // The || operator short-circuits, so rule2 runs only for objects that rule1 rejects.
          return rule1.Invoke(x) || rule2.Invoke(x);
        },
        $"({rule1.Description}) | ({rule2.Description})");
      });
    }
  }
}
