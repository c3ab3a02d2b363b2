/*
 * Combines a list of predicates into one predicate that is true when at least one input predicate
 * is true for the tested object. Inputs are tried in list order, and evaluation stops at the first
 * one returning true. The output's description joins the input descriptions in the same order.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Params;
using IOComponents.Properties;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Filtering
{
  /// <summary>
  /// Union filter rule constructor
  /// </summary>
  public class Component_FilterRule_Union : ZuiComponent
  {
    #region Static Parameters
    /// <summary>
    /// A single list input, read by position in SolveInstance.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate()
        {
          Name = "Filters",
          NickName = "F",
          Description = $"A list of filters to union.",
          Access = GH_ParamAccess.list
        },
        ParamRelevance.Primary
      )
    };
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate()
        {
          Name = "Filter",
          NickName = "F",
          Description = $"A filter that returns true if at least one input filter evalutes to true."
        },
        ParamRelevance.Primary
      )
    };
    #endregion

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{63781bc9-6705-4a8c-8704-010655dcad76}");
    protected override Bitmap Icon => Resources.FilterRules_Union_24x24;

    public Component_FilterRule_Union()
      : base("Union Filter", "Union", "Combine multiple filters together into a union which returns true if at least one input filter evaluates to true.", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;
      if (!TryGetDataList(DA, inputs[i++].Param.Name, out GH_Predicate[] rules)) return;
      // An empty list produces no output rather than a predicate that is always false.
      if (rules.Length == 0) return;

      int j = 0;
      TrySetData(DA, outputs[j++].Param.Name, () =>
      {
        // The rules array is captured, so the union keeps the predicates received in this solve.
        return new GH_Predicate(x => { foreach (var rule in rules) { if (rule.Invoke(x)) return true; } return false; }, PredicateDescription(rules));
      });
    }

    /// <summary>
    /// Wraps each description in parentheses and separates them with " | ". For example, inputs
    /// described as "A" and "B" give "(A) | (B)". Zero rules give an empty string.
    /// </summary>
    string PredicateDescription(GH_Predicate[] rules)
    {
      if (rules.Length == 0) return string.Empty;
      string description = string.Empty;
      for (int i = 0; i < rules.Length; i++)
      {
        description += $"({rules[i].Description})";
        if (i < rules.Length - 1) description += " | ";
      }
      return description;
    }
  }
}
