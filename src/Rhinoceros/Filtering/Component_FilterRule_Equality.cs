/*
 * Builds two filter predicates from a key and a comparison value. One passes objects whose keyed
 * property equals the value, and the other passes objects whose property differs. A blank key or a
 * null value ends the solve with no output. Each predicate keeps both inputs and, when run on an
 * object, looks the key up on it by reflection, warns if the key is missing, and compares through
 * StructuralObjectComparer. PredicateDescription gives each predicate its readable text.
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
  public class Component_FilterRule_Equality : ZuiComponent
  {
    /// <summary>
    /// The Key input is a model attribute key whose BaseProperty is UserText. The Value input falls
    /// back to the number 0 when nothing is supplied.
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
    /// SolveInstance fills these outputs by position through o++, so the first predicate it sets is
    /// Equal and the second is Unequal; reordering either side swaps them.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Param_Predicate()
      {
        Name = "Equal",
        NickName = "=",
        Description = "A filter that determine if one object is equal to another"
      }, ParamRelevance.Primary),

      new ParamDefinition(new Param_Predicate()
      {
        Name = "Unequal",
        NickName = "≠",
        Description = "A filter that determine if one object is not equal to another"
      }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.hidden;
    public override Guid ComponentGuid => new Guid("{2ec65d2f-c274-4ea9-a2a3-cb20e77b533f}");
    protected override Bitmap Icon => Resources.FilterRules_Equality_24x24;

    public Component_FilterRule_Equality() : base
    (
      "Equality Filter",
      "Equals",
      "Create a filter that determines if a value is equal to another",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ContentSubcategory
    )
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // If either read fails, the solve stops before any output is set.
      if (!TryGetData(DA, inputs[0].Param.Name, out GH_String key)) return;
      if (!TryGetData(DA, inputs[1].Param.Name, out IGH_Goo other)) return;

      // A null, empty or whitespace-only key produces no predicates, because there is no property
      // to look up.
      if (string.IsNullOrWhiteSpace(key?.Value))
        return;

      // Casting to object makes this a plain reference null check, bypassing any equality operator
      // the goo type might define.
      if ((object)other == null)
        return;

      int o = 0;

      TrySetData(DA, outputs[o++].Param.Name, () => new GH_Predicate(x =>
      {
        // This runs once per tested object, not once per solve. A missing key only adds a warning
        // to the component that is solving at that moment, and the comparison still goes on with
        // whatever value the lookup produced.
        if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var value, false))
          GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");

        // If the property already holds a goo, it is compared with the input goo as is. Otherwise
        // the input is unwrapped with ScriptVariable, so a plain property value is compared with,
        // for example, the number inside GH_Number(0.0) rather than with the wrapper.
        var scriptValue = value is IGH_Goo ? other : other.ScriptVariable();
        return StructuralObjectComparer.Instance.Equals(value, scriptValue);
      }, PredicateDescription(key, other, "=")));

      TrySetData(DA, outputs[o++].Param.Name, () => new GH_Predicate(x =>
      {
        if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var value, false))
          GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");

        // This uses the same lookup and unwrapping as the Equal predicate and negates the
        // comparer's Equals, so an object passes here exactly when it fails Equal.
        var scriptValue = value is IGH_Goo ? other : other.ScriptVariable();
        return !StructuralObjectComparer.Instance.Equals(value, scriptValue);
      }, PredicateDescription(key, other, "≠")));
    }

    /// <summary>
    /// Returns "{0}." + key + " " + operator + " " + FormatValue(value), leaving {0} in the text as
    /// a literal placeholder. For key "Name" and operator "=", the result begins "{0}.Name = ". A
    /// blank key or null value gives an empty string.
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
