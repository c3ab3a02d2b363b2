/*
 * Splits a list of model content into groups by the value of a named property, and outputs the
 * groups as a tree together with the sorted list of values. BeforeSolveInstance first passes the
 * runtime types of the incoming content to the key parameter, so its drop-down can offer matching
 * properties. SolveInstance reads each item's property by reflection and files the item under that
 * value in a sorted list. A string sequence or user text can place one item in several groups.
 * Null values are stored under a placeholder key and turned back into null on output.
 */
using Eto.Drawing;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Rhinoceros.Filtering
{
  /// <summary>
  /// Group a sequence of model content by content key.
  /// </summary>
  public class Component_GroupByAttribute : ZuiComponent
  {
    #region Static Parameters
    /// <summary>
    /// Used as both the output name and its one-letter nickname "V".
    /// </summary>
    const string _Values_ = "Values";

    /// <summary>
    /// Read by position in SolveInstance, so content must stay first and key second.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[2]
    {
      new ParamDefinition
      (
        new Param_ModelContent
        {
          Name = "Content",
          NickName = "C",
          Description = "The content to group",
          Access = GH_ParamAccess.list
        }
      ),
      new ParamDefinition
      (
        new Param_ModelAttributeKey
        {
          Name = "Key",
          NickName = "K",
          Description = "The key to use as a grouping criteria",
          BaseProperty = nameof(ModelContent.UserText)
        }
      )
    };
    /// <summary>
    /// Graft puts each value on its own branch, in the same order as the content groups in the
    /// first output.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[2]
    {
      new ParamDefinition
      (
        new Param_ModelContent()
        {
          Name = "Content",
          NickName = "C",
          Description = "Input content grouped by value",
          Access = GH_ParamAccess.tree
        }
      ),
      new ParamDefinition
      (
        new Param_GenericObject()
        {
          Name = _Values_,
          NickName = _Values_.Substring(0, 1),
          Description = "The sorted list of values under key",
          Access = GH_ParamAccess.list,
          Hidden = true,
          DataMapping = GH_DataMapping.Graft
        },
        ParamRelevance.Primary
      )
    };
    #endregion

    public override GH_Exposure Exposure => GH_Exposure.tertiary;
    public override Guid ComponentGuid => new Guid("{709cb378-b1fa-4b92-aff4-8138831b0cdf}");
    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("GroupByAttribute");

    public Component_GroupByAttribute()
      : base("Group Content", "Group", "Group content by key", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void BeforeSolveInstance()
    {
      // Here we enumerate the input values and add all available types to the ModelAttributeKey param as
      // base types to use when filtering for available properties in the drop-down GUI.
      if (Params.Input[1] is Param_ModelAttributeKey param)
      {
        // AllData(true) skips nulls, and Cast expects every item to be ModelContent. One type is
        // added per item, so repeats are possible. With no content the base types are set to null.
        var sequence = Params.Input[0].VolatileData.AllData(true).Cast<ModelContent>();
        param.BaseDataTypes = sequence.Any() ? sequence.Select(x => x.GetType()).ToArray() : null;
      }
      // Called after the types are set so they are in place before the base class runs.
      base.BeforeSolveInstance();
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;
      if (Params.Input[1] is Param_ModelAttributeKey)
      {
        try
        {
          if (!TryGetDataList(DA, inputs[i++].Param.Name, out ModelContent[] modelcontent)) return;
          if (!TryGetData(DA, inputs[i++].Param.Name, out GH_String key)) return;
          if (modelcontent is null) return;
          if (key is null) return;

          // Groups are ordered by the comparer, and values that it treats as equal share one
          // group; both outputs follow that order.
          var data = new SortedList<object, List<ModelContent>>(StructuralObjectComparer.Instance);
          // With no content or a blank key, the outputs are still set, but empty.
          if (modelcontent.Length > 0 && !string.IsNullOrWhiteSpace(key.Value))
          {
            // Enumeration stops early if Escape is pressed, leaving only the groups built so far.
            foreach (var content in modelcontent.TakeWhileIsNotEscapeKeyDown(this, 64))
            {
              // A null content item keeps a null property and lands in the null group.
              object property = default;
              if (content != default)
              {
                if (!ReflectionExtensions.TryGetPropertyValue(key.Value, content, out property, false))
                {
                  SolvingComponent.Current?.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{key.Value}' is not defined on '{content}'");
                }
              }

              // A string is IComparable and is not an IEnumerable<string>, so it forms one group.
              // A string array is IStructuralComparable, so an item with ["a", "b"] goes into both
              // the "a" and the "b" groups, and an empty array adds it to none.
              if (property is null || property is IComparable || property is IStructuralComparable)
              {
                if (property is IEnumerable<string> items)
                {
                  foreach (var item in items)
                    Add(item, content);
                }
                else Add(property, content);
                continue;
              }
              // For user text, the item is grouped under each of its key names, not under their
              // values.
              if (property is ModelUserText userText)
              {
                foreach (var item in userText.Keys)
                  Add(item, content);
                continue;
              }

              // Items of any other type are left out, and an error is reported for each one.
              AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Can't group by '{key.Value}'.");
            }
          }

          // Restarts the index so the outputs are also written by position.
          i = 0;
          TrySetDataTree(DA, outputs[i++].Param.Name, () => data.Values);
          // Turns the null placeholder back into null for the values output.
          TrySetDataList(DA, outputs[i++].Param.Name, () => data.Keys.Select(x => x != Type.Missing ? x : null));

          // Nulls are mapped to Type.Missing before lookup because a null key cannot be added to a
          // SortedList.
          void Add(object v, ModelContent c)
          {
            if (v is null)
              v = Type.Missing;

            if (!data.TryGetValue(v, out var entry))
              data.Add(v, entry = new List<ModelContent>());

            entry.Add(c);
          }
        }
        catch (Exception ex)
        {
          // Any exception becomes an error message, so the outputs may be left unset.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
        }
      }
    }
  }
}
