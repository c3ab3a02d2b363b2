/*
 * Builds two filter predicates that test whether an object's keyed property orders after a
 * comparison value, one strict (>) and one inclusive (≥). A null value or blank key ends the solve
 * with no output. Each predicate keeps both inputs and, when run on an object, looks the key up by
 * reflection and warns if it is missing. It then compares through StructuralObjectComparer.Compare
 * and checks the sign of the result. PredicateDescription gives each predicate its readable text.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;

namespace IOComponents.Rhinoceros.Filtering
{
  public class Component_FilterRule_LargerThan : ZuiComponent
  {
    /// <summary>
    /// The Key input is a model attribute key based on UserText. The Value input falls back to the
    /// number 0 when nothing is supplied.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Param_ModelAttributeKey()
      {
        Name = "Key",
        NickName = "K",
        Description = "The key to use as a filtering criteria",
        BaseProperty = "UserText"
      }),

      new ParamDefinition(new Param_GenericObject()
      {
        Name = "Value",
        NickName = "V",
        Description = "The value to compare"
      }.SetDefaultValue(new GH_Number(0.0))),
    };

    /// <summary>
    /// Outputs are filled by position with o++, so the first predicate set is the strict one and
    /// the second is the inclusive one.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Greater Than",
        NickName = ">",
        Description = "A filter that determines if a value is greater than another"
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_Predicate()
      {
        Name = "… or Equal",
        NickName = "≥",
        Description = "A filter that determines if a value is greater than or equal to another"
      }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{54241147-44f9-4019-a0a1-27a66871a867}");
    protected override Bitmap Icon => Resources.FilterRules_LargerThan_24x24;

    public Component_FilterRule_LargerThan() : base
    (
      "Greater Than Filter",
      "Greater",
      "Create a filter that determines if a value is greater than another",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ContentSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      if (!TryGetData(DA, inputs[0].Param.Name, out GH_String key)) return;
      // If either read fails, the solve stops before any output is set.
      if (!TryGetData(DA, inputs[1].Param.Name, out IGH_Goo other)) return;

      // Casting to object makes this a reference null check on the comparison value.
      if ((object)other == null)
        return;

      // A null, empty or whitespace-only key produces no predicates.
      if (string.IsNullOrWhiteSpace(key?.Value))
        return;

      int o = 0;

      TrySetData(DA, outputs[o++].Param.Name, () => new GH_Predicate(x =>
      {
        // This runs for each tested object. A missing key only warns the component solving at that
        // moment, and the comparison still proceeds with whatever value the lookup produced.
        if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var value, false))
          GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");

        // A goo property is compared with the input goo directly. Otherwise the input is unwrapped
        // with ScriptVariable so that both sides are plain values.
        var scriptValue = value is IGH_Goo ? other : other.ScriptVariable();
        // Under the usual comparer sign convention, a positive result means the property value
        // orders after the input value, so only that case passes.
        return StructuralObjectComparer.Instance.Compare(value,scriptValue) > 0;
      }, PredicateDescription(key, other, ">")));

      TrySetData(DA, outputs[o++].Param.Name, () => new GH_Predicate(x =>
      {
        if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var value, false))
          GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");

        var scriptValue = value is IGH_Goo ? other : other.ScriptVariable();
        // Unlike the strict output, a result of zero also passes here, so values the comparer
        // treats as equal are accepted.
        return StructuralObjectComparer.Instance.Compare(value, scriptValue) >= 0;
      }, PredicateDescription(key, other, "≥")));
    }

    /// <summary>
    /// Produces "{0}." + key + " " + operator + " " + FormatValue(value), keeping {0} as a literal
    /// placeholder. For key "Area" and "≥", the result begins "{0}.Area ≥ ". It returns an empty
    /// string for a blank key or null value.
    /// </summary>
    private string PredicateDescription(GH_String key, IGH_Goo value, string _operator)
    {
      if (string.IsNullOrWhiteSpace(key?.Value)) return string.Empty;
      if (value == null) return string.Empty;
      var scriptValue = GH_Predicate.FormatValue(value);
      return "{0}." + key?.Value + " " + _operator + " " + scriptValue;
    }
  }
}
