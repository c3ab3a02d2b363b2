/*
 * A hidden persistent parameter that holds `ModelAction` values, converting every input through
 * `ModelAction.Cast`. `CurrentActionType` works out the effective action either from the
 * parameter's own data or from the text of a single upstream value list, button, toggle or panel.
 * The context menu is cut down to four checked items (Purge, Pull, Push, Bake). Each item replaces
 * the persistent data with that one action and expires the solution, while the other prompt and
 * management entries are removed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Rhino;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Kernel.Types;

namespace IOComponents.Rhinoceros.Cache.Params
{
  public class Param_ModelAction : GH_PersistentParam<ModelAction>
  {
    public Param_ModelAction()
      : base(new GH_InstanceDescription("Model Action", "Action", "Contains a collection of model actions", "Params", "Rhino"))
    {
    }

    public override Guid ComponentGuid
    {
      get { return new Guid("{10F775D1-AEA0-4CEB-A06E-107607B7522C}"); }
    }

    protected override Bitmap Icon
    {
      get { return Grasshopper.My.Resources.Res_ObjectIcons.Param_Generic_24x24; }
    }

    public override GH_Exposure Exposure
    {
      get { return GH_Exposure.hidden; }
    }

    protected override ModelAction? PreferredCast(object? data)
    {
      return ModelAction.Cast(data);
    }

    /// <summary>
    /// Yields null when nothing decisive is found. That happens when there are two or more sources,
    /// when there are several data items, or when a single source's text does not parse.
    /// </summary>
    internal ModelAction.Type? CurrentActionType
    {
      get
      {
        switch (SourceCount)
        {
          case 0:
          {
            if (VolatileData.IsEmpty)
            {
              // An unconnected, empty parameter counts as True.
              return ModelAction.Type.True;
            }

            if (VolatileData.DataCount == 1)
            {
              if (VolatileData.AllData(false).FirstOrDefault() is ModelAction action)
              {
                // The `CastTo` result is not checked, so a Default action leaves whatever `CastTo`
                // assigns to `value`.
                action.CastTo(out ModelAction.Type value);
                return value;
              }
            }

            break;
          }
          case 1:
          {
            // With one source, its text is tried first. A toggle yields "True" or "False", which
            // parse directly to the True and False members. If the text exists but fails to parse,
            // the data fallback is not used.
            if (GetSourceExpression(this) is string expiration)
            {
              if (Enum.TryParse(expiration, out ModelAction.Type actionType))
              {
                return actionType;
              }
            }
            else if (VolatileData.DataCount == 1)
            {
              if (VolatileData.AllData(false).FirstOrDefault() is ModelAction action)
              {
                action.CastTo(out ModelAction.Type value);
                return value;
              }
            }

            break;
          }
        }

        // The default of a nullable enum is null.
        return default;
      }
    }

    /// <summary>
    /// Follows a chain of single-source parameters upstream until it reaches an object with no
    /// inputs. Any link with two or more sources stops the walk with null.
    /// </summary>
    private static string? GetSourceExpression(IGH_Param param)
    {
      switch (param.SourceCount)
      {
        case 0:
        {
          switch (param)
          {
            case GH_ValueList valueList:
            {
              // A checklist can select several items, so it gives no single expression and ends in
              // the final null.
              if (valueList.ListMode == GH_ValueListMode.CheckList)
              {
                break;
              }

              if (valueList.FirstSelectedItem is not { } valueListItem)
              {
                return null;
              }

              // Value list expressions are quoted strings, so "\"Pull\"" becomes Pull.
              return valueListItem.Expression.Trim('"');
            }
            case GH_ButtonObject button:
            {
              // A button always reports its pressed expression, whatever its current state.
              return button.ExpressionPressed;
            }
            case GH_BooleanToggle toggle:
            {
              return toggle.Value.ToString();
            }
            case GH_Panel panel:
            {
              return panel.UserText;
            }
          }

          break;
        }
        case 1:
        {
          return GetSourceExpression(param.Sources[0]);
        }
      }

      return null;
    }

    /// <summary>
    /// Shown only when unconnected, because with a source the persistent data is ignored.
    /// </summary>
    protected override void Menu_AppendPromptOne(ToolStripDropDown menu)
    {
      if (SourceCount != 0)
      {
        return;
      }

      var value = default(ModelAction.Type?);
      if (PersistentData.DataCount == 1)
      {
        PersistentData.FirstOrDefault()?.CastTo(out value);
      }

      // Stored False is shown checked as Pull, matching the false meaning it has in boolean casts.
      if (value == ModelAction.Type.False)
      {
        value = ModelAction.Type.Pull;
      }
      else if (value == ModelAction.Type.True)
      {
        // Stored True shows the owning `Component_ContentCache` default action. If the top-level
        // object is some other type, the value is null and no item is checked.
        value = (Attributes.GetTopLevel.DocObject as Component_ContentCache)?.DefaultAction;
      }

      Menu_AppendItem(menu, $"{ModelAction.Type.Purge}", ((s, e) =>
      {
        Menu_ActionClicked(ModelAction.Type.Purge);
      }), true, value == ModelAction.Type.Purge);

      Menu_AppendItem(menu, $"{ModelAction.Type.Pull}", ((s, e) =>
      {
        Menu_ActionClicked(ModelAction.Type.Pull);
      }), true, value == ModelAction.Type.Pull);

      Menu_AppendItem(menu, $"{ModelAction.Type.Push}", ((s, e) =>
      {
        Menu_ActionClicked(ModelAction.Type.Push);
      }), true, value == ModelAction.Type.Push);

      Menu_AppendItem(menu, $"{ModelAction.Type.Bake}", ((s, e) =>
      {
        Menu_ActionClicked(ModelAction.Type.Bake);
      }), true, value == ModelAction.Type.Bake);
    }

    protected override void Menu_AppendPromptMore(ToolStripDropDown menu)
    {
      // Removes 'Prompt multiple items' which is very unlikely to be used.
    }

    protected override void Menu_AppendManageCollection(ToolStripDropDown menu)
    {
      // Removes 'Manage model actions...' which only has one choice to manage.
    }

    protected override void Menu_AppendExtractParameter(ToolStripDropDown menu)
    {
      // Removes 'Extract parameter' which is very unlikely to be used.
    }

    protected override GH_GetterResult Prompt_Plural(ref List<ModelAction> values)
    {
      // The 'Prompt multiple items' capability is removed from the menu
      // but we need to also perform this override to satisfy the base
      // class contract.
      return GH_GetterResult.cancel;
    }

    protected override GH_GetterResult Prompt_Singular(ref ModelAction value)
    {
      // The 'Prompt a single item' capability is removed from the menu
      // but we need to also perform this override to satisfy the base
      // class contract.
      return GH_GetterResult.cancel;
    }

    /// <summary>
    /// The undo record is taken before the data changes, so undo restores the previous action.
    /// Clearing before appending keeps exactly one item, which is what `CurrentActionType` and the
    /// menu check state rely on.
    /// </summary>
    private void Menu_ActionClicked(ModelAction.Type action)
    {
      RecordPersistentDataEvent($"Set: {action}");
      PersistentData.Clear();
      PersistentData.Append(ModelAction.Cast(action));
      OnObjectChanged(GH_ObjectEventType.PersistentData);
      ExpireSolution(true);
    }
  }
}
