/*
 * Combines a list of filter predicates into one predicate that passes an object only when every
 * input passes it. SolveInstance reads the list and ends without output if the read fails or the
 * list is empty. Otherwise it keeps the array in a new predicate, and PredicateDescription joins
 * the input descriptions with ampersands.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;

namespace IOComponents.Rhinoceros.Filtering
{
  public class Component_FilterRule_Intersection : ZuiComponent
  {
    private static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filters",
        NickName = "F",
        Description = "A list of filters to intersect.",
        Access = GH_ParamAccess.list
      }, ParamRelevance.Primary),
    };

    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Filter",
        NickName = "F",
        Description = "A filter that returns true only if all input filters evalute to true."
      }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{4f4fc2ac-98ac-485a-b88b-f23965e16de8}");
    protected override Bitmap Icon => Resources.FilterRules_Intersection_24x24;

    public Component_FilterRule_Intersection() : base
    (
      "Intersection Filter",
      "Intersection",
      "Combine multiple filters together into an intersection which returns true only if all input filters evaluate to true.",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ContentSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // A failed read of the list ends the solve without output.
      if (!TryGetDataList(DA, inputs[0].Param.Name, out GH_Predicate[] rules)) return;

      // An empty list produces no filter at all, rather than one that would pass everything.
      if (rules.Length == 0)
        return;

      int o = 0;
      // Rules are tried in list order, and the loop returns false at the first rule that rejects
      // the object, so later rules are not run for it.
      TrySetData(DA, outputs[o++].Param.Name, () => new GH_Predicate(x =>
      {
        foreach (var rule in rules)
        {
          if (!rule.Invoke(x))
            return false;
        }
        return true;
      }, PredicateDescription(rules)));
    }

    /// <summary>
    /// Wraps each description in parentheses and puts " &amp; " between them. Descriptions a, b and
    /// c give "(a) &amp; (b) &amp; (c)", and a single rule a gives "(a)". The empty check repeats
    /// the guard in SolveInstance.
    /// </summary>
    private string PredicateDescription(GH_Predicate[] rules)
    {
      if (rules.Length == 0)
        return string.Empty;

      string result = string.Empty;
      for (int i = 0; i < rules.Length; i++)
      {
        result += "(" + rules[i].Description + ")";
        if (i < rules.Length - 1)
          result += " & ";
      }

      return result;
    }
  }
}
