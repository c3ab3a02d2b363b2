/*
 * Provides an integer input parameter that, when asked to fill itself, prompts on the Rhino
 * command line for whole numbers and hands the collected list to AssignContextualData. Minimum,
 * Maximum and the named Presets are set from the right-click menu, saved and restored through
 * Write and Read, and applied to each prompt as bounds and command-line options.
 * AutoAssignContextualData repeats the prompt until the user presses Enter, cancels, uses Undo at
 * the first value, or reaches AtMost values, and can re-solve the document after each value. ToT
 * and FromT convert between raw values and GH_Integer.
 */
#region Using Statements
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
#endregion

namespace IOComponents.Contextual
{
  [System.Runtime.InteropServices.Guid("B228887E-0852-4D9F-BD46-2591646E0D7C")]
  public sealed class GetIntegerParameter : ContextualParameter<GH_Integer>
  {
    /// <summary>
    /// Bounds start at the full int range, so nothing is clamped until the user sets them. They may
    /// be entered in either order because the prompt takes the smaller as the lower limit and the
    /// larger as the upper.
    /// </summary>
    private int Minimum { get; set; } = int.MinValue;
    private int Maximum { get; set; } = int.MaxValue;
    /// <summary>
    /// The prompt parses or shows only each preset's Name; Expression is only saved and restored
    /// here.
    /// </summary>
    private List<GH_ValueListItem> Presets { get; set; } = new List<GH_ValueListItem>();

    /// <summary>
    /// Holds the option names used for presets whose names are integers. It is indexed by preset
    /// position, not by option position.
    /// </summary>
    private List<string> OptionPrefix { get; set; } = new List<string>();
    public GetIntegerParameter() : base("Get Integer", "Get Integer", "Contextual integer input.")
    {
      this.OptionPrefix = this.InitAlphabet();
    }

    /// <summary>
    /// Writes the bounds, then the preset count and one indexed "ListItem" chunk per preset, and
    /// then lets the base class write its own fields. Read expects this same layout.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetInt32("Minimum", Minimum);
      writer.SetInt32("Maximum", Maximum);

      writer.SetInt32("ListCount", Presets.Count);
      for (int i = 0; i < Presets.Count; i++)
      {
        GH_IO.Serialization.GH_IWriter chunk = writer.CreateChunk("ListItem", i);
        chunk.SetString("Name", Presets[i].Name);
        chunk.SetString("Expression", Presets[i].Expression);
      }

      return base.Write(writer);
    }

    /// <summary>
    /// Restores what Write stores. The preset list is cleared first, so reading into an existing
    /// instance does not append duplicates.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      this.Minimum = reader.GetInt32("Minimum");
      this.Maximum = reader.GetInt32("Maximum");

      Presets.Clear();
      int count = 0;
      // Files without "ListCount" leave Presets empty instead of failing.
      if (reader.TryGetInt32("ListCount", ref count))
      {
        for (int i = 0; i < count; i++)
        {
          GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("ListItem", i);
          // A missing chunk is reported and skipped, so the restored list can be shorter than the
          // stored count.
          if (chunk is null)
          {
            reader.AddMessage("Missing chunk for List Value: " + i.ToString(), GH_IO.Serialization.GH_Message_Type.error);
            continue;
          }

          string name = chunk.GetString("Name");
          string expression = chunk.GetString("Expression");
          GH_ValueListItem item = new GH_ValueListItem(name, expression);
          Presets.Add(item);
        }
      }

      return base.Read(reader);
    }

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Minimum…", this.MinimumClickedHandler);
      Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Maximum…", this.MaximumClickedHandler);
      Grasshopper.Kernel.GH_DocumentObject.Menu_AppendItem(menu, "Presets…", this.PresetsClickedHandler);
    }

    /// <summary>
    /// The bound is replaced only when the prompt reports success. The undo event is recorded
    /// before the change so that undo restores the old value.
    /// </summary>
    private void MinimumClickedHandler(object sender, EventArgs e)
    {
      if (this.PromptNumber("Minimum", "Specify the lower limit for acceptable numeric values.", this.Minimum, out int newMinimum))
      {
        this.RecordUndoEvent("Minimum");
        this.Minimum = newMinimum;
      }
    }
    private void MaximumClickedHandler(object sender, EventArgs e)
    {
      if (this.PromptNumber("Maximum", "Specify the upper limit for acceptable numeric values.", this.Maximum, out int newMaximum))
      {
        this.RecordUndoEvent("Maximum");
        this.Maximum = newMaximum;
      }
    }

    /// <summary>
    /// Shows the value list editor with the current presets. Nothing changes unless the dialog
    /// returns OK and the editor reports a change.
    /// </summary>
    private void PresetsClickedHandler(object sender, EventArgs e)
    {
      GH_ValueListEditor editor = new GH_ValueListEditor();
      editor.AssignValues(this.Presets);

      GH_WindowsFormUtil.CenterFormOnCursor(editor, true);

      if (editor.ShowDialog() == DialogResult.OK)
      {
        if (editor.Changed is true)
        {
          GH_Document ghDoc = this.OnPingDocument();
          if (ghDoc is not null)
          {
            // Without a document there is nowhere to record undo, but the presets are still
            // replaced.
            ghDoc.UndoUtil.RecordGenericObjectEvent("Value List Change", this);
          }

          // The whole list is swapped for the editor's result rather than merged with it.
          this.Presets.Clear();
          this.Presets.AddRange(editor.RetrieveValues());
        }
      }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        // Takes the icon of the object registered under this id and passes it through
        // ContextualiseIcon, so the icon is rebuilt on every read of the property.
        Guid componentGuid = new Guid("2E3AB970-8545-46bb-836C-1C11E5610BCE");
        Bitmap contextualIcon = ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(componentGuid));
        return contextualIcon;
      }
    }

    /// <summary>
    /// Builds the help page shown for this parameter; the description explains the shared menu
    /// settings.
    /// </summary>
    protected internal override string HtmlHelp_Source()
    {
      GH_HtmlFormatter tag = new GH_HtmlFormatter(this);
      tag.Title = "Get Integer Contextual Parameter";
      tag.WebPageURI = "https://discourse.teltera.com/";

      tag.Description = "Contextual get parameters (ie. Get Integer, Get Point, etc.) are labeled this way because they behave differently " +
                        "depending on the context in which they are applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are " +
                        "the two main contexts where these components are used.<BR><BR>" + Environment.NewLine +
                        "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings " +
                        "may only ever be used in one or the other context.<BR><BR>" + Environment.NewLine +

                        "The following settings can be controlled by right-clicking on this parameter:<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." + Environment.NewLine +
                        "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " + Environment.NewLine +
                        "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " + Environment.NewLine +
                        "minimum number of values to accept for this input.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." + Environment.NewLine +
                        "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " + Environment.NewLine +
                        "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " + Environment.NewLine +
                        "values to accept for this input.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " + Environment.NewLine +
                        "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>Minimum & Maximum</b>- These optional settings are used to clamp the input values to specific numeric bounds.<BR><BR>" + Environment.NewLine +

                        "&#9679; <b>Presets</b>- This optional setting is only used in the Grasshopper Player context. This dialog allows you to set a list of " + Environment.NewLine +
                        "predefined options which will be displayed to the user via the command line prompt.";

      return tag.HtmlFormat();
    }

    /// <summary>
    /// Accepts a boxed int or a JSON token, which is converted with Json.NET's explicit int
    /// conversion. Any other type yields null.
    /// </summary>
    protected override GH_Integer ToT(object value)
    {
      if (value is int intNumber)
      {
        return new GH_Integer(intNumber);
      }
      else if (value is Newtonsoft.Json.Linq.JToken jToken)
      {
        return new GH_Integer((int)jToken);
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Unwraps the GH_Integer to its plain int.
    /// </summary>
    protected override object FromT(GH_Integer value)
    {
      return value.Value;
    }

    /// <summary>
    /// Returns false when there is no document, when the user cancels, or when no values were
    /// collected. Returns true when values were assigned or when Undo steps back to an earlier
    /// parameter.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      GH_Document ghDoc = this.OnPingDocument();
      if (ghDoc is null)
      {
        return false;
      }

      // A separate flag is needed because 0 is a valid default.
      bool hasDefault = false;
      int defaultValue = 0;
      // A default is offered only for single-value inputs and is taken from the first item of the
      // current volatile data. If that item cannot be cast to int, there is no default.
      if (this.AtMost is 1)
      {
        foreach (IGH_Goo item in this.VolatileData.AllData(true))
        {
          if (item.CastTo<int>(out int actualValue) is false)
          {
            break;
          }

          defaultValue = actualValue;
          hasDefault = true;
          break;
        }
      }

      List<int> values = new List<int>();
      // Each pass builds a fresh GetInteger, so the prompt text, options and Undo reflect the
      // values gathered so far.
      while (true)
      {
        using (GetInteger gn = new GetInteger())
        {
          // Lets Enter with no input end the loop as GetResult.Nothing.
          gn.AcceptNothing(true);

          if (hasDefault is true)
          {
            gn.SetDefaultInteger(defaultValue);
          }

          #region Prompt

          // ImpliedPrompt is used as a format string, with the count of values collected so far as
          // its argument.
          gn.SetCommandPrompt(String.Format(this.ImpliedPrompt, values.Count));

          #endregion

          #region Lower Limit

          // Math.Min and Math.Max keep the limits ordered even when Minimum exceeds Maximum. For
          // example, Minimum 10 and Maximum 2 give limits of 2 to 10. Passing false makes each
          // limit inclusive.
          gn.SetLowerLimit(Math.Min(this.Minimum, this.Maximum), false);
          #endregion

          #region Upper Limit

          gn.SetUpperLimit(Math.Max(this.Minimum, this.Maximum), false);
          #endregion

          #region Predefined Options
          // Records, in the order options are added, the preset index behind each option, because
          // presets with empty names add no option. For presets "", "5" and "Big", the options are
          // the prefix at position 1 showing 5 and then "Big", so directIndexs is [1, 2].
          List<int> directIndexs = new List<int>();
          if (Presets.Count > 0)
          {
            for (int i = 0; i < Presets.Count; i++)
            {
              string option = this.Presets[i].Name;

              if (option.Length > 0)
              {
                if (int.TryParse(option, out int number))
                {
                  // Integer-named presets use the OptionPrefix entry at the same position as their
                  // option name and show the number as the option value. When there are no
                  // prefixes, these presets are left out.
                  if (this.OptionPrefix.Count > 0)
                  {
                    gn.AddOption(this.OptionPrefix[i], number.ToString(), false);
                    directIndexs.Add(i);
                  }
                }
                else
                {
                  // Other names are turned into valid command option names before being added.
                  option = RhinoGet.StringToCommandOptionName(this.Presets[i].Name);
                  gn.AddOption(option);
                  directIndexs.Add(i);
                }
              }
            }
          }
          #endregion

          #region Undo Option

          // int.MaxValue stands for no Undo option, so no option index can match it. Undo is
          // offered once there is a value to remove or an earlier parameter to go back to. Because
          // it is added last, it comes after all preset options.
          int undoIndex = int.MaxValue;
          if (context.SolveIndex > 0 || values.Count > 0)
          {
            undoIndex = gn.AddOption("Undo");
          }
          #endregion

          GetResult result = gn.Get();

          #region Escape
          // Enter ends input and keeps what was collected; Cancel discards it and returns false.
          if (result is GetResult.Nothing)
          {
            break;
          }
          else if (result is GetResult.Cancel)
          {
            return false;
          }
          #endregion

          #region Process Number
          else if (result is GetResult.Number || result is GetResult.Option)
          {
            if (gn.OptionIndex() is int directIndex)
            {
              // Undo first removes the last value, then re-solves silently and redraws so the
              // viewport shows the shorter list.
              if (directIndex == undoIndex)
              {
                if (values.Count > 0)
                {
                  values.RemoveAt(values.Count - 1);

                  AssignContextualData(values);
                  ghDoc.NewSolution(false, GH_SolutionMode.Silent);
                  context.RhinoDoc.Views.Redraw();
                }
                else if (context.SolveIndex > 0)
                {
                  // With no values left and an earlier step available, the input is reset to the
                  // default (or emptied) and re-solved, and the shared SolveIndex is moved back by
                  // one.
                  values.Clear();
                  if (hasDefault)
                  {
                    values.Add(defaultValue);
                  }

                  AssignContextualData(values);
                  ghDoc.NewSolution(false, GH_SolutionMode.Silent);
                  context.RhinoDoc.Views.Redraw();

                  context.SolveIndex--;
                  return true; // returning true here will indicate to the parent that the enclosing solution should be cancelled.
                }
              }
              else
              {
                // A null option means the user typed a number rather than picking an option, so
                // the typed number is used.
                CommandLineOption cmdOption = gn.Option();
                if (cmdOption is not null)
                {
                  // Option indices start at 1, so option 1 maps to the first added preset.
                  if (int.TryParse(this.Presets[directIndexs[cmdOption.Index - 1]].Name, out int optionValue))
                  {
                    values.Add(optionValue);
                  }
                  else
                  {
                    // A non-integer preset name reaches here only as a named option; it adds an
                    // error and no value.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to cast string to integer.");
                  }
                }
                else
                {
                  values.Add(gn.Number());
                }
              }
            }

            // AtMost is checked before Immediate, so the value that fills the input is assigned
            // only after the loop and does not trigger a solution here.
            if (values.Count >= this.AtMost)
            {
              break;
            }

            // In Immediate mode each accepted value reassigns the whole list and starts a new
            // solution right away, so results appear while the user is still entering values.
            if (this.Immediate)
            {
              this.AssignContextualData(values);
              ghDoc.NewSolution(false);
            }
          }
          #endregion
        }
      }

      // Ending with no values returns false without a final assignment.
      if (values.Count == 0)
      {
        return false;
      }

      this.AssignContextualData(values);
      return true;
    }
  }
}
