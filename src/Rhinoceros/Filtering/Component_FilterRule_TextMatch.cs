/*
 * Builds a component that outputs a predicate testing one named property of an object against a
 * text pattern, using equality, wildcard or regular-expression matching. The matching mode is
 * chosen from the context menu, saved and restored through Write and Read, and shown under the
 * component by BeforeSolveInstance. SolveInstance reads the key, pattern, case flag and culture
 * once per solve and captures them in the predicate. Each time the predicate runs, it reads the
 * property by reflection from the object being tested. String sequences match when any item
 * matches; other values are converted to a single string first.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using IOComponents.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Rhinoceros.Filtering
{
  /// <summary>
  /// Text match filter rule constructor
  /// </summary>
  public class Component_FilterRule_TextMatch : ZuiComponent
  {
    /// <summary>
    /// Read casts the stored integer straight to this enum, so member order fixes the saved values
    /// (Equals 0, Wildcards 1, RegEx 2); reordering members would change the meaning of saved
    /// documents.
    /// </summary>
    enum MatchTextMode
    {
      Equals,
      Wildcards,
      RegEx,
    }

    #region Static Parameters
    /// <summary>
    /// SolveInstance reads these by position with i++, so the order here must stay key, pattern,
    /// case, culture. The pattern defaults to "*", case-sensitivity to true and the culture to the
    /// invariant culture.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelAttributeKey
        {
          Name = "Key",
          NickName = "K",
          Description = "The key to use as a filtering criteria",
          BaseProperty = nameof(ModelContent.UserText)
        }
      ),
      new ParamDefinition
      (
        new Param_String
        {
          Name = "Pattern",
          NickName = "P",
          Description = "The text pattern to match"
        }.SetDefaultValue("*")
      ),
      new ParamDefinition
      (
        new Param_Boolean
        {
          Name = "Case",
          NickName = "C",
          Description = "Compare using case-sensitive matching",
          Optional = true
        }.SetDefaultValue(true),
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Culture()
        {
          Name = "Culture",
          NickName = "Cu",
          Description = "Culture to use for string comparison",
          Optional = true,
        }.SetDefaultValue(CultureInfo.InvariantCulture),
        ParamRelevance.Primary
      )
     };
    /// <summary>
    /// The single output is written by position with j++ in every branch of the mode switch.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate()
        {
          Name = "Filter",
          NickName = "F",
          Description = "A filter that determine if a text matches a pattern"
        }
      )
    };
    #endregion

    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{8f209ecb-f743-4e21-813f-17f8705dd8f1}");
    protected override Bitmap Icon => Resources.FilterRules_RegEx_24x24;

    /// <summary>
    /// mode starts at 0, so when no value is read it casts to Equals rather than the Wildcards
    /// default of the property. No range check is made on the stored integer.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      int mode = 0;
      reader.TryGetInt32(nameof(MatchTextMode), ref mode);
      Mode = (MatchTextMode)mode;

      return base.Read(reader);
    }
    /// <summary>
    /// Stored under the same key that Read looks up, as the enum's integer value.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetInt32(nameof(MatchTextMode), (int)Mode);
      return base.Write(writer);
    }

    /// <summary>
    /// Newly placed components start in Wildcards mode; loaded ones take the mode from Read.
    /// </summary>
    MatchTextMode Mode { get; set; } = MatchTextMode.Wildcards;

    public Component_FilterRule_TextMatch()
      : base("Match Text Filter", "Match", "Create a filter that determines if a text value matches a pattern.", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Appends one item per mode, with a check mark on the item matching the current mode.
    /// </summary>
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalMenuItems(menu);
      GH_DocumentObject.Menu_AppendSeparator(menu);
      {
        var item = GH_DocumentObject.Menu_AppendItem(menu, "Equals", this.EqualsClick, default, true, Mode == MatchTextMode.Equals);
        item.ToolTipText = "When selected, this component will match the key against a text pattern for equality.";
      }
      {
        var item = GH_DocumentObject.Menu_AppendItem(menu, "Wildcard characters", this.WildcardsClick, default, true, Mode == MatchTextMode.Wildcards);
        item.ToolTipText = "When selected, this component will match the key against a wild card character or text pattern.";
      }
      {
        var item = GH_DocumentObject.Menu_AppendItem(menu, "Regular Expression", this.RegExClick, default, true, Mode == MatchTextMode.RegEx);
        item.ToolTipText = "When selected, this component will use regular expressions (RegEx) to match the key against the text pattern.";
      }
    }

    /// <summary>
    /// The early return skips the undo record and the recompute when the mode is already selected.
    /// The undo event is recorded before the change so that undo restores the previous mode, and
    /// ExpireSolution(true) rebuilds the predicate with the new mode.
    /// </summary>
    private void EqualsClick(object sender, EventArgs e)
    {
      if (this.Mode == MatchTextMode.Equals)
        return;

      base.RecordUndoEvent("Match Text Mode Changed");
      this.Mode = MatchTextMode.Equals;

      ExpireSolution(true);
    }
    private void WildcardsClick(object sender, EventArgs e)
    {
      if (this.Mode == MatchTextMode.Wildcards)
        return;

      base.RecordUndoEvent("Match Text Mode Changed");
      this.Mode = MatchTextMode.Wildcards;

      ExpireSolution(true);
    }
    private void RegExClick(object sender, EventArgs e)
    {
      if (this.Mode == MatchTextMode.RegEx)
        return;

      base.RecordUndoEvent("Match Text Mode Changed");
      this.Mode = MatchTextMode.RegEx;

      ExpireSolution(true);
    }

    /// <summary>
    /// Shows the mode name, for example "RegEx", as the component message before each solve.
    /// </summary>
    protected override void BeforeSolveInstance()
    {
      base.BeforeSolveInstance();
      Message = Mode.ToString();
    }
    /// <summary>
    /// Any failed input read, a null pattern or a blank key ends the solve with no predicate
    /// output.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;
      if (!TryGetData(DA, inputs[i++].Param.Name, out GH_String key)) return;
      if (!TryGetData(DA, inputs[i++].Param.Name, out string pattern)) return;
      if (!TryGetData(DA, inputs[i++].Param.Name, out bool? @case)) return;
      if (!TryGetData(DA, inputs[i++].Param.Name, out GH_Culture culture)) return;

      if (pattern is null) return;
      if (string.IsNullOrWhiteSpace(key?.Value)) return;
      // When no culture arrives, comparisons fall back to the invariant culture.
      var cultureInfo = culture?.Value ?? CultureInfo.InvariantCulture;

      // Only an explicit false turns case-sensitivity off; a missing value (null) keeps matching
      // case-sensitive, the same as true.
      bool ignoreCase = @case.HasValue && !@case.Value;
      int j = 0;
      // The three branches differ only in the GH_PatternMatching method they call and the operator
      // name in the description.
      switch (Mode)
      {
        case MatchTextMode.Equals:
          // The closures capture key, pattern, ignoreCase and cultureInfo, so every later
          // evaluation uses the values from this solve.
          TrySetData(DA, outputs[j++].Param.Name, () =>
          {
            return new GH_Predicate
            (
              delegate (object x)
              {
                // The warning goes to whichever component is solving when the predicate runs,
                // which may be a downstream one. Evaluation then continues with whatever value was
                // returned in property.
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out object property, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");
                // For a sequence such as several values, one matching item is enough; an empty
                // sequence gives false.
                if (property is IEnumerable<string> items)
                  return items.Any(item => GH_PatternMatching.Equals(item, pattern, ignoreCase, cultureInfo));
                // Values that cannot be converted to a string never match.
                if (!GH_Convert.ToString(property, out string value, GH_Conversion.Both))
                  return false;
                return GH_PatternMatching.Equals(value, pattern, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, pattern, "Equals")
            );
          });
          break;
        case MatchTextMode.Wildcards:
          TrySetData(DA, outputs[j++].Param.Name, () =>
          {
            return new GH_Predicate
            (
              delegate (object x)
              {
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out object property, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");
                if (property is IEnumerable<string> items)
                  return items.Any(item => GH_PatternMatching.MatchWildcards(item, pattern, ignoreCase, cultureInfo));
                if (!GH_Convert.ToString(property, out string value, GH_Conversion.Both))
                  return false;
                return GH_PatternMatching.MatchWildcards(value, pattern, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, pattern, "Wildcards")
            );
          });
          break;
        case MatchTextMode.RegEx:
          TrySetData(DA, outputs[j++].Param.Name, () =>
          {
            return new GH_Predicate
            (
              delegate (object x)
              {
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out object property, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' attribute is not defined on '{x}'");
                if (property is IEnumerable<string> items)
                  return items.Any(item => GH_PatternMatching.MatchRegex(item, pattern, ignoreCase, cultureInfo));
                if (!GH_Convert.ToString(property, out string value, GH_Conversion.Both))
                  return false;
                return GH_PatternMatching.MatchRegex(value, pattern, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, pattern, "RegEx")
            );
          });
          break;
      }
    }

    /// <summary>
    /// Leaves a literal {0} placeholder for the tested subject; the doubled braces escape it in the
    /// interpolated string. For example, key "Name" with operator "Equals" gives "{0}.Name.Equals("
    /// followed by the formatted pattern and ")".
    /// </summary>
    static string PredicateDescription(GH_String key, string pattern, string @operator)
    {
      string _pattern = GH_Predicate.FormatValue(pattern);
      return $"{{0}}.{key?.Value}.{@operator}({_pattern})";
    }
  }
}
