/*
 * Provides a decimal number input parameter that, when asked to fill itself, prompts on the Rhino
 * command line for numbers and passes the collected list to AssignContextualData. Bounds and named
 * presets are edited from the right-click menu, kept through Write and Read, and applied to every
 * prompt as limits and command-line options. AutoAssignContextualData repeats the prompt until
 * Enter, Cancel, Undo past the first value, or AtMost values, and in Immediate mode re-solves the
 * document after each value. ToT and FromT convert between raw values and GH_Number.
 */
#region Using statements
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Rhino.DocObjects;
using Rhino.Input.Custom;
using Rhino.Input;
using Grasshopper;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel;
using Grasshopper.GUI.Base;
using Grasshopper.GUI;
using Grasshopper.Kernel.Special;
using System.Windows.Forms;
using System.Globalization;
#endregion

namespace IOComponents.Contextual
{
  [System.Runtime.InteropServices.Guid("7B36B876-9451-46F5-8220-A200D969CC66")]
  public sealed class GetNumberParameter : ContextualParameter<GH_Number>
  {
    /// <summary>
    /// Bounds start at the full double range, so nothing is clamped until the user sets them.
    /// </summary>
    private double Minimum { get; set; } = double.MinValue;
    private double Maximum { get; set; } = double.MaxValue;
    /// <summary>
    /// The prompt uses only each preset's Name; Expression is just carried through save and load.
    /// </summary>
    private List<GH_ValueListItem> Presets { get; set; } = new List<GH_ValueListItem>();

    /// <summary>
    /// Option names for presets whose names parse as numbers, indexed by preset position rather
    /// than option position.
    /// </summary>
    private List<string> OptionPrefix { get; set; } = new List<string>();
    public GetNumberParameter() : base("Get Number", "Get Number", "Contextual numeric input.")
    {
      this.OptionPrefix = this.InitAlphabet();
    }

    /// <summary>
    /// Stores Minimum and Maximum as doubles, then "ListCount" and one "ListItem" chunk per preset
    /// indexed from 0, and finally the base class data. Read relies on this layout.
    /// </summary>
    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      writer.SetDouble("Minimum", Minimum);
      writer.SetDouble("Maximum", Maximum);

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
    /// Mirrors Write. Presets is cleared first, so reading twice does not double the list.
    /// </summary>
    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      this.Minimum = reader.GetDouble("Minimum");
      this.Maximum = reader.GetDouble("Maximum");

      Presets.Clear();
      int count = 0;
      // When "ListCount" is absent, the preset list stays empty.
      if (reader.TryGetInt32("ListCount", ref count))
      {
        for (int i = 0; i < count; i++)
        {
          GH_IO.Serialization.GH_IReader chunk = reader.FindChunk("ListItem", i);
          // A missing chunk adds an error to the reader and is skipped, leaving fewer presets than
          // the stored count.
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
    /// The bound changes only if the prompt succeeds. The undo event is recorded first so that it
    /// captures the previous value.
    /// </summary>
    private void MinimumClickedHandler(object sender, EventArgs e)
    {
      if (this.PromptNumber("Minimum", "Specify the lower limit for acceptable numeric values.", this.Minimum, out double newMinimum))
      {
        this.RecordUndoEvent("Minimum");
        this.Minimum = newMinimum;
      }
    }
    private void MaximumClickedHandler(object sender, EventArgs e)
    {
      if (this.PromptNumber("Maximum", "Specify the upper limit for acceptable numeric values.", this.Maximum, out double newMaximum))
      {
        this.RecordUndoEvent("Maximum");
        this.Maximum = newMaximum;
      }
    }

    /// <summary>
    /// Replaces the presets only when the dialog closes with OK and the editor reports a change.
    /// The undo record is made before the replacement.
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
            // With no document, no undo is recorded, but the presets still change.
            ghDoc.UndoUtil.RecordGenericObjectEvent("Value List Change", this);
          }

          this.Presets.Clear();
          this.Presets.AddRange(editor.RetrieveValues());
        }
      }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        // The icon is taken from the object registered under this id and passed to
        // ContextualiseIcon on each access.
        Guid componentGuid = new Guid("3E8CA6BE-FDA8-4aaf-B5C0-3C54C8BB7312");
        Bitmap contextualIcon = ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(componentGuid));
        return contextualIcon;
      }
    }

    /// <summary>
    /// Builds the help page; the description lists the menu settings and where each one applies.
    /// </summary>
    protected internal override string HtmlHelp_Source()
    {
      GH_HtmlFormatter tag = new GH_HtmlFormatter(this);
      tag.Title = "Get Number Contextual Parameter";
      tag.WebPageURI = "https://discourse.teltera.com/";

      tag.Description = "Contextual get parameters (ie. Get Number, Get Point, etc.) are labeled this way because they behave differently " +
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
    /// Converts a double, float, int or JSON token to GH_Number, widening float and int to double.
    /// Any other type returns null.
    /// </summary>
    protected override GH_Number ToT(object value)
    {
      if (value is double number)
      {
        return new GH_Number(number);
      }
      else if (value is float floatie)
      {
        return new GH_Number((double)floatie);
      }
      else if (value is int intNumber)
      {
        return new GH_Number((double)intNumber);
      }
      else if (value is Newtonsoft.Json.Linq.JToken jToken)
      {
        return new GH_Number((double)jToken);
      }
      else
      {
        return null;
      }
    }
    /// <summary>
    /// Returns the plain double inside the GH_Number.
    /// </summary>
    protected override object FromT(GH_Number value)
    {
      return value.Value;
    }

    /// <summary>
    /// Returns false with no document, on Cancel, or when Enter ends input with no values. Returns
    /// true after assigning values or when Undo steps back to an earlier parameter.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      GH_Document ghDoc = this.OnPingDocument();
      if (ghDoc is null)
      {
        return false;
      }

      // NaN marks the absence of a default, since any other double could be a real value.
      double defaultValue = double.NaN;
      // Only single-value inputs get a default, taken from the first volatile data item. A failed
      // cast leaves it as NaN.
      if (this.AtMost is 1)
      {
        foreach (IGH_Goo item in this.VolatileData.AllData(true))
        {
          if (item.CastTo<double>(out double number) is false)
          {
            break;
          }

          defaultValue = number;
          break;
        }
      }

      List<double> values = new List<double>();
      // A new GetNumber is built on each pass, so the prompt count, options and Undo reflect the
      // current values.
      while (true)
      {
        using (GetNumber gn = new GetNumber())
        {
          // Enter with nothing typed returns GetResult.Nothing, which accepts the values collected
          // so far.
          gn.AcceptNothing(true);

          #region Prompt

          // ImpliedPrompt is a format string filled with how many values have been collected.
          gn.SetCommandPrompt(String.Format(this.ImpliedPrompt, values.Count));

          #endregion

          #region Lower Limit

          // Taking the min and max of the two bounds keeps the range ordered even if Minimum was
          // set above Maximum. For example, Minimum 5.5 and Maximum -1 give a range of -1 to 5.5.
          // Passing false makes the limits inclusive.
          gn.SetLowerLimit(Math.Min(this.Minimum, this.Maximum), false);
          #endregion

          #region Upper Limit

          gn.SetUpperLimit(Math.Max(this.Minimum, this.Maximum), false);
          #endregion

          #region Predefined Options
          // Maps the order of added options to preset positions, skipping presets with empty
          // names, so it can be shorter than Presets.
          List<int> directIndexs = new List<int>();
          if (Presets.Count > 0)
          {
            for (int i = 0; i < Presets.Count; i++)
            {
              string option = this.Presets[i].Name;

              // Presets whose names parse as numbers become prefixed options that show the value;
              // other named presets become options named after them, and an empty name gives none.
              if (option.Length > 0)
              {
                // Names are parsed with the invariant culture, allowing exponents and thousands
                // separators, so "1,000.5" reads as 1000.5 on any machine. The shown value comes
                // from number.ToString() in the current culture.
                if (double.TryParse(option, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double number))
                {
                  // When no prefixes are available, numeric presets are left out of the prompt.
                  if (this.OptionPrefix.Count > 0)
                  {
                    gn.AddOption(this.OptionPrefix[i], number.ToString(), false);
                    directIndexs.Add(i);
                  }
                }
                else
                {
                  // StringToCommandOptionName adjusts the name into a form the command line
                  // accepts. Choosing that option later fails the number parse below and reports
                  // an error.
                  option = RhinoGet.StringToCommandOptionName(this.Presets[i].Name);
                  gn.AddOption(option);
                  directIndexs.Add(i);
                }
              }
            }
          }
          #endregion

          #region Default Value

          // The prompt shows a default only when one was found; NaN means there is none.
          if (!double.IsNaN(defaultValue))
          {
            gn.SetDefaultNumber(defaultValue);
          }
          #endregion
          #region Undo Option

          // int.MaxValue means no Undo option. Undo is offered when there is a value to remove or
          // an earlier parameter to return to, and it is added after the presets.
          int undoIndex = int.MaxValue;
          if (context.SolveIndex > 0 || values.Count > 0)
          {
            undoIndex = gn.AddOption("Undo");
          }
          #endregion

          GetResult result = gn.Get();

          #region Escpae
          // Cancel discards the values collected so far, as in the integer version.
          if (result is GetResult.Cancel)
          {
            return false;
          }
          #endregion

          #region Accept Solution
          else if (result is GetResult.Nothing)
          {
            // Enter keeps the collected values and leaves the loop.
            break;
          }
          #endregion

          #region Process Number
          else if (result is GetResult.Number || result is GetResult.Option)
          {
            if (gn.OptionIndex() is int directIndex)
            {
              // Undo removes the most recent value, then re-solves silently and redraws so the
              // viewport matches.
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
                  // With nothing to remove and an earlier step available, the input is reset to
                  // its default (or emptied) and re-solved, and SolveIndex on the shared context
                  // is decreased by one.
                  values.Clear();
                  if (!double.IsNaN(defaultValue))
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
                // A null option means a typed number, which is added as is; otherwise the chosen
                // option is traced back to its preset.
                CommandLineOption cmdOption = gn.Option();
                if (cmdOption is not null)
                {
                  double number = 0;
                  // Command-line option indices start at 1, so option 1 maps to the first entry
                  // of directIndexs, which holds the preset index of each added option.
                  int optionIndex = directIndexs[cmdOption.Index - 1];
                  if (double.TryParse(this.Presets[optionIndex].Name, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out number))
                  {
                    values.Add(number);
                  }
                  else
                  {
                    // Named presets that are not numbers end here with an error and no value
                    // added.
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Unable to cast string to number.");
                  }
                }
                else
                {
                  values.Add(gn.Number());
                }
              }
            }

            // In Immediate mode the full list is reassigned and a new solution started after each
            // value, including the value that reaches AtMost.
            if (this.Immediate)
            {
              this.AssignContextualData(values);
              ghDoc.NewSolution(false);
            }

            // Stops once AtMost values are collected; for a single-value input, one entry ends the
            // prompt.
            if (values.Count >= this.AtMost)
            {
              break;
            }
          }
          #endregion
        }
      }


      // Having no values at the end returns false without a final assignment.
      if (values.Count == 0)
      {
        return false;
      }

      this.AssignContextualData(values);
      return true;
    }
  }
}
