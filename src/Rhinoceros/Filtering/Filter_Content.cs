/*
 * Defines three Grasshopper components that work with GH_Predicate filters. The first runs a
 * predicate over a list of model content. The second joins two predicates with a logical AND. The
 * third builds a text-matching predicate on a keyed property of each item. Predicates made by the
 * second and third leave through their Filter outputs and can feed the first, which calls them
 * once per item. The text-matching component keeps a match mode that is chosen from its context
 * menu, saved with the document and shown as the component message; each solve reads it to pick
 * which predicate to emit.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Params;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Collections;
using Grasshopper.Rhinoceros;

namespace IOComponents.Rhinoceros.Filtering
{
  /// <summary>
  /// Runs a predicate over a content list and reports the passing items, a per-item pass flag and
  /// how many passed, stopping early at an optional limit.
  /// </summary>
  public class Component_FilterByPredicate : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these by index 0, 1, 2 through an incrementing counter, so order
    /// matters. With the Limit default of 1, only the first item is tested unless the user changes
    /// or removes Limit.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelContent(){ Name = "Content", NickName = "C", Description = "The content to filter", Access =  GH_ParamAccess.list}
      ),
      new ParamDefinition
      (
        new Param_Predicate(){ Name = "Filter", NickName = "F", Description = "Determines the filtering criteria that the content must satisfy to be included"}
      ),
      new ParamDefinition
      (
        new Param_Integer(){ Name = "Limit", NickName = "L", Description = $"Max number of items to filter.{Environment.NewLine}For an unlimited filtering remove this parameter."}.SetDefaultValue(1),
        ParamRelevance.Secondary
      )
    };

    /// <summary>
    /// Outputs are set by index 0, 1, 2 in this order, so this array must stay in step with the
    /// three TrySet calls at the end of SolveInstance.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelContent(){ Name = "Content", NickName = "C", Description = "Input content filtered by value", Access =  GH_ParamAccess.list},
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Boolean(){ Name = "Pass", NickName = "P", Description = $"Whether or not input Content passes the filter.", Access =  GH_ParamAccess.list},
        ParamRelevance.Secondary
      ),
      new ParamDefinition
      (
        new Param_Integer(){ Name = "Count", NickName = "C", Description = $"Items count.{Environment.NewLine}For a more performant way of knowing how many items pass this filter remove all outputs but this."},
        ParamRelevance.Secondary
      )
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary;
    public override Guid ComponentGuid => new Guid("{d6cb16a3-a3d9-4506-b5c3-f82e48fd20b9}");
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("FilterByAttribute");
    public Component_FilterByPredicate() : base("Filter Content", "Filter", "Separate content by filter condition", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }
    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Any exception from reading inputs, running the filter or a predicate call becomes an error
      // message on this component instead of propagating.
      try 
      {
        // The counter steps through inputs 0, 1, 2. The || chain stops at the first failed read,
        // and a null or empty content list or a null filter also ends the solve with no outputs
        // set.
        int ignored = 0;
        if 
        (
          //Input data
          !TryGetDataList(DA, inputs[ignored++].Param.Name, out ModelContent[] input) ||
          !TryGetData(DA, inputs[ignored++].Param.Name, out GH_Predicate filter) ||
          !TryGetData(DA, inputs[ignored++].Param.Name, out int? limit) ||
          //Input param check
          input == null || input.Length == 0 ||
          filter == null
        ) return;

        //Prepare output vars
        var count = 0;
        // The list and the flag array are allocated only when their outputs are present, so a
        // component left with just Count stores nothing per item; this is the faster path the
        // Count description refers to.
        var data = Params.IndexOfOutputParam(outputs[0].Param.Name) >= 0 ? new List<ModelContent>() : null;
        // Sized to the full input even when the limit stops the loop early, so flags for untested
        // items stay false.
        var pass = Params.IndexOfOutputParam(outputs[1].Param.Name) >= 0 ? new bool[input.Length] : null;

        // Counts tested items, not passing ones, and is also the position in pass. After each item
        // the loop compares the incremented index to limit: with limit 3 it stops after the third
        // item, whatever passed. A null limit (parameter removed) never equals an int, and a limit
        // of 0 or less never matches because index is at least 1, so both cases test every item.
        var index = 0;
        // Iteration stops when the user holds Escape, so the results may cover only a leading part
        // of the input.
        foreach (var content in input.TakeWhileIsNotEscapeKeyDown(this))
        {
          //Run the filter
          bool p = filter.Invoke(content);
          //Print out for the pass
          if (pass != null) pass[index] = p;
          if (p)
          {
            //Store the pass for the output data
            data?.Add(content);
            // The count is kept whether or not the data list exists.
            count++;
          }

          //Bail out of this loop if the reached the limit.
          if (limit == ++index) break;
        }

        // Reset so the conditions below yield 0, 1, 2 in turn; ignored never goes negative, so the
        // fallback indices are not reached.
        ignored = 0;
        //Set outputs
        TrySetDataList(DA, outputs[(ignored >= 0) ? ignored++ : 0].Param.Name, () => data);
        TrySetDataList(DA, outputs[(ignored >= 0) ? ignored++ : 1].Param.Name, () => pass);
        TrySetData(DA, outputs[(ignored >= 0) ? ignored++ : 2].Param.Name, () => count);
      }
      catch (Exception ex) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message); }
    }
  }

  /// <summary>
  /// Combines two predicates into one that passes only when both do.
  /// </summary>
  public class Component_FilterRule_AndOperator : ZuiComponent
  {
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate(){ Name = "Filter A", NickName = "A", Description = "The first filter"},
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Param_Predicate(){ Name = "Filter B", NickName = "B", Description = "The second filter"},
        ParamRelevance.Binding
      )
    };

    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate(){ Name = "Filter", NickName = "F", Description = "A combined filter that determine if Filter A and Filter B pass"},
        ParamRelevance.Binding
      )
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{7f3681b2-84bb-4da1-ba7a-c19bce165595}");
    protected override Bitmap Icon => Properties.Resources.FilterRules_AndOperator_24x24;

    public Component_FilterRule_AndOperator() : base("Logical And Filter", "And", "Combine two filters together using a logical AND operator", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int ignored = 0;

      // Both filters are required; if either read fails or gives null, no output is set.
      if
      (
        //Input data
        !TryGetData(DA, inputs[ignored++].Param.Name, out GH_Predicate rule1) ||
        !TryGetData(DA, inputs[ignored++].Param.Name, out GH_Predicate rule2) ||
        //Input param check
        rule1 == null ||
        rule2 == null
      ) return;

      ignored = 0;
      // The combined predicate evaluates rule1 first and, by && short-circuit, skips rule2 for
      // items rule1 rejects. Its description wraps each side's description in parentheses and
      // joins them with &.
      TrySetData(DA, outputs[(ignored >= 0) ? ignored++ : 0].Param.Name, () =>
        new GH_Predicate
        (
          x => rule1.Invoke(x) && rule2.Invoke(x),
          $"({rule1.Description}) & ({rule2.Description})"
        )
      );
    }
  }

  /// <summary>
  /// Builds a predicate that reads a named property from each item and tests its text against a
  /// substring, using contains, starts-with or ends-with according to Mode.
  /// </summary>
  public class Component_FilterRule_Contains : ZuiComponent
  {
    /// <summary>
    /// Read by index 0 to 3 in this order. Text defaults to an empty string, which passes the null
    /// check in SolveInstance.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_ModelAttributeKey(){ Name = "Key", NickName = "K", Description = "The key to use as a filtering criteria", BaseProperty = "UserText"}
      ),
      new ParamDefinition
      (
        new Param_String(){ Name = "Text", NickName = "T", Description = "The text to search" }.SetDefaultValue(string.Empty)
      ),
      new ParamDefinition
      (
        new Param_Boolean(){ Name = "Case", NickName = "C", Description = "Compare using case-sensitive matching", Optional = true }.SetDefaultValue(true),
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Culture(){ Name = "Culture", NickName = "Cu", Description = "Culture to use for string comparison", Optional = true }.SetDefaultValue(System.Globalization.CultureInfo.InvariantCulture),
        ParamRelevance.Primary
      ),
    };

    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Param_Predicate(){ Name = "Filter", NickName = "F", Description = "A filter that determines if a piece of text occurs within another text"}
      )
    };

    /// <summary>
    /// Not an input parameter: the menu handlers set it, Read and Write persist it, and
    /// SolveInstance switches on it.
    /// </summary>
    private ContainsTextMode Mode { get; set; }

    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    public override Guid ComponentGuid => new Guid("{e59e1368-a7c3-4a35-9f1d-8cf2cf67dc1b}");
    protected override Bitmap Icon => Properties.Resources.FilterRules_Contains_24x24;

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // Starts at 0, the value of Contains, before the stored entry is read.
      var mode = 0;
      reader.TryGetInt32(nameof(ContainsTextMode), ref mode);
      Mode = (ContainsTextMode)mode;
      return base.Read(reader);
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // Stored as the enum's integer, so the member order of ContainsTextMode is part of the saved
      // format.
      writer.SetInt32(nameof(ContainsTextMode), (int)Mode);
      return base.Write(writer);
    }

    public Component_FilterRule_Contains() : base("Contains Text Filter", "Contains", "Create a filter that determines if a piece of text occurs within another text", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
    {
      base.AppendAdditionalMenuItems(menu);
      
      Menu_AppendSeparator(menu);

      // The item that matches the current Mode is shown checked.
      var item = Menu_AppendItem(menu, "Contains", ContainsClick, null, true, Mode == ContainsTextMode.Contains);
      item.ToolTipText = "When selected, this component will check the key to determine if it contains the input value.";

      item = Menu_AppendItem(menu, "Starts With", StartsClick, null, true, Mode == ContainsTextMode.StartsWith);
      item.ToolTipText = "When selected, this component will check the key to determine if it starts with the input value.";

      item = Menu_AppendItem(menu, "Ends With", EndsExClick, null, true, Mode == ContainsTextMode.EndsWith);
      item.ToolTipText = "When selected, this component will check the key to determine if it ends with the input value.";
    }

    private void ContainsClick(object sender, EventArgs e)
    {
      // Picking the mode that is already active returns before an undo step is recorded or a
      // re-solve is triggered.
      if (Mode == ContainsTextMode.Contains)
        return;

      // Undo is recorded before Mode changes so that undo restores the previous mode;
      // ExpireSolution(true) then recomputes so the output predicate follows the new mode.
      RecordUndoEvent("Match Text Mode Changed");
      Mode = ContainsTextMode.Contains;
      ExpireSolution(true);
    }

    private void StartsClick(object sender, EventArgs e)
    {
      if (Mode == ContainsTextMode.StartsWith)
        return;

      RecordUndoEvent("Match Text Mode Changed");
      Mode = ContainsTextMode.StartsWith;
      ExpireSolution(true);
    }

    private void EndsExClick(object sender, EventArgs e)
    {
      if (Mode == ContainsTextMode.EndsWith)
        return;

      RecordUndoEvent("Match Text Mode Changed");
      Mode = ContainsTextMode.EndsWith;
      ExpireSolution(true);
    }

    protected override void BeforeSolveInstance()
    {
      base.BeforeSolveInstance();
      // Shows the mode name, such as StartsWith, beneath the component on each solve.
      Message = Mode.ToString();
    }

    /// <summary>
    /// Members take the values 0, 1, 2 as declared; these are the integers that Write saves.
    /// </summary>
    private enum ContainsTextMode
    {
      Contains,
      StartsWith,
      EndsWith
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int ignored = 0;
      // An empty text is allowed, but a null text or a key that is null, empty or whitespace ends
      // the solve without output.
      if
      (
        //Input data
        !TryGetData(DA, inputs[ignored++].Param.Name, out GH_String key) ||
        !TryGetData(DA, inputs[ignored++].Param.Name, out GH_String text) ||
        !TryGetData(DA, inputs[ignored++].Param.Name, out bool? @case) ||
        !TryGetData(DA, inputs[ignored++].Param.Name, out GH_Culture culture) ||
        //Input param check
        text?.Value == null ||
        string.IsNullOrWhiteSpace(key?.Value)
      ) return;

      //Setup
      var substring = text?.Value;
      // A missing culture falls back to the invariant culture, the same as the parameter default.
      var cultureInfo = culture?.Value ?? System.Globalization.CultureInfo.InvariantCulture;
      // Matching ignores case only when Case is explicitly false; a null value keeps
      // case-sensitive matching.
      bool ignoreCase = @case != null && @case != true;

      ignored = 0;
      switch (Mode)
      {
        // An integer outside the three defined values, such as one read from a file, lands here
        // and sets no output.
        default: return;
        case ContainsTextMode.Contains:
          TrySetData(DA, outputs[(ignored >= 0) ? ignored++ : 0].Param.Name, () =>
            new GH_Predicate
            (
              x =>
              {
                // The property named by key is looked up by reflection on each item when the
                // predicate runs. On failure, a warning goes to whichever component is solving at
                // that moment, which may be the component calling the predicate rather than this
                // one, and evaluation carries on with whatever value the lookup returned.
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var propertyValue, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");
                // A property that is a string sequence passes if any element matches. A plain
                // string is not an IEnumerable<string>, so it goes on to the conversion below.
                if (propertyValue is IEnumerable<string> enumerable)
                  return enumerable.Any(item => GH_PatternMatching.Contains(item, substring, ignoreCase, cultureInfo));
                // A value that cannot be converted to text fails the filter instead of throwing.
                if (!GH_Convert.ToString(propertyValue, out var value, GH_Conversion.Both))
                  return false;

                return GH_PatternMatching.Contains(value, substring, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, substring, nameof(string.Contains))
            )
          );
          break;
        // The same lookup, warning, sequence and conversion steps as the Contains branch, with
        // StartsWith as the test.
        case ContainsTextMode.StartsWith:
          TrySetData(DA, outputs[(ignored >= 0) ? ignored++ : 0].Param.Name, () =>
            new GH_Predicate
            (
              x =>
              {
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var propertyValue, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");

                if (propertyValue is IEnumerable<string> enumerable)
                  return enumerable.Any(item => GH_PatternMatching.StartsWith(item, substring, ignoreCase, cultureInfo));
                if (!GH_Convert.ToString(propertyValue, out var value, GH_Conversion.Both))
                  return false;

                return GH_PatternMatching.StartsWith(value, substring, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, substring, nameof(string.StartsWith))
            )
          );
          break;
        // The same steps again, with EndsWith as the test.
        case ContainsTextMode.EndsWith:
          TrySetData(DA, outputs[(ignored >= 0) ? ignored++ : 0].Param.Name, () =>
            new GH_Predicate
            (
              x =>
              {
                if (!ReflectionExtensions.TryGetPropertyValue(key?.Value, x, out var propertyValue, false))
                  GH_Component.SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key?.Value}' is not defined on '{x}'");
                
                if (propertyValue is IEnumerable<string> enumerable)
                  return enumerable.Any(item => GH_PatternMatching.EndsWith(item, substring, ignoreCase, cultureInfo));
                if (!GH_Convert.ToString(propertyValue, out string value, GH_Conversion.Both))
                  return false;

                return GH_PatternMatching.EndsWith(value, substring, ignoreCase, cultureInfo);
              },
              PredicateDescription(key, substring, nameof(string.EndsWith))
            )
          );
          break;
      }
    }

    /// <summary>
    /// The doubled braces escape to a literal {0} placeholder for the item. For key Name and
    /// operator StartsWith, the result is "{0}.Name.StartsWith(" followed by the formatted
    /// substring and ")". The operator comes from nameof, so it is the name of the string method.
    /// </summary>
    static string PredicateDescription(GH_String key, string substring, string _operator)
    {
      var value = GH_Predicate.FormatValue(substring);
      return $"{{0}}.{key?.Value}.{_operator}({value})";
    }
  }
}
