using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;

using GH_IO.Serialization;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;

using Rhino.UI;

namespace IOComponents.Contextual
{
  /// <summary>
  /// Base of the contextual inputs: parameters whose data is given by whoever runs the definition,
  /// by prompting on the command line (a player of definitions) or from a remote request. The data
  /// assigned is kept until the next assignment, so it survives the solutions that follow.
  /// </summary>
  public abstract class ContextualParameter<T> : GH_Param<T>
    where T : class, IGH_Goo
  {
    readonly GH_Structure<T> contextualData = new GH_Structure<T>();
    bool hasContextualData;

    protected ContextualParameter(string name, string nickname, string description)
      : base(name, nickname, description, "Params", "Util", GH_ParamAccess.list)
    {
    }

    public override Guid ComponentGuid => GetType().GUID;
    public override GH_Exposure Exposure => GH_Exposure.quinary;
    public override void CreateAttributes() => m_attributes = new ContextualParameterAttributes<T>(this);

    #region Settings
    /// <summary>The prompt shown on the command line; {0} stands for the number of values given so far.</summary>
    public string Prompt { get; set; } = string.Empty;

    /// <summary>The fewest values to accept; 0 makes the input optional.</summary>
    public int AtLeast { get; set; } = 1;

    /// <summary>The most values to accept; int.MaxValue for no limit.</summary>
    public int AtMost { get; set; } = 1;

    /// <summary>Whether the values are assigned and solved one at a time as they are given.</summary>
    public bool Immediate { get; set; }

    /// <summary>
    /// The prompt as a format with {0} for the count so far: the Prompt setting, else the name
    /// (with the count when more than one value is asked for).
    /// </summary>
    public string ImpliedPrompt
    {
      get
      {
        if (!string.IsNullOrWhiteSpace(Prompt))
          return Prompt;
        var name = NickName.Replace("{", "{{").Replace("}", "}}");
        return AtMost == 1 ? name : name + " ({0} given)";
      }
    }
    #endregion

    #region Data
    protected abstract T ToT(object value);
    protected abstract object FromT(T value);

    /// <summary>Asks for the data in the given context; true when data was assigned or the run steps back.</summary>
    public abstract bool AutoAssignContextualData(GH_ParameterContext context);

    /// <summary>Replaces the parameter's data by the values, each through ToT; an empty list leaves it empty.</summary>
    public void AssignContextualData(IEnumerable values)
    {
      contextualData.Clear();
      var branch = contextualData.EnsurePath(new GH_Path(0));
      if (values != null)
        foreach (var value in values)
          branch.Add(ToT(value));
      hasContextualData = true;
      Refresh();
    }

    /// <summary>Drops the assigned data, so the parameter holds what its sources give again.</summary>
    public virtual void ClearContextualData()
    {
      contextualData.Clear();
      hasContextualData = false;
      Refresh();
    }

    /// <summary>Expires the solution and shows the assigned data at once.</summary>
    void Refresh()
    {
      ExpireSolution(false);
      m_data.Clear();
      CollectVolatileData_Custom();
    }

    protected override void CollectVolatileData_Custom()
    {
      if (hasContextualData)
        m_data.MergeStructure(contextualData);
    }
    #endregion

    #region Icon
    /// <summary>The icon with the contextual mark: a dark corner at its lower left. A missing icon gives the mark alone.</summary>
    public static Bitmap ContextualiseIcon(Bitmap icon)
    {
      var result = new Bitmap(24, 24, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
      using (var graphics = Graphics.FromImage(result))
      {
        graphics.SmoothingMode = SmoothingMode.AntiAlias;
        if (icon != null)
          graphics.DrawImage(icon, new Rectangle(0, 0, 24, 24));
        using (var brush = new SolidBrush(Color.FromArgb(220, 45, 45, 45)))
          graphics.FillPolygon(brush, new[] { new Point(0, 13), new Point(0, 24), new Point(11, 24) });
      }
      return result;
    }
    #endregion

    #region Menu
    public override void AppendAdditionalMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalMenuItems(menu);
      Menu_AppendItem(menu, "Prompt…", (s, e) => EditPromptDialog());
      Menu_AppendItem(menu, "Immediate", ImmediateClickedHandler, true, Immediate).ToolTipText = "Assign and solve each value as soon as it is given.";
      Menu_AppendContextualItems(menu);
    }

    /// <summary>Menu items of the kind of input, after the common ones.</summary>
    protected virtual void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
    }

    void ImmediateClickedHandler(object sender, EventArgs e)
    {
      RecordUndoEvent("Immediate");
      Immediate = !Immediate;
    }

    /// <summary>
    /// Edits the name, the prompt, at least and at most, one box after the other; cancelling any
    /// box changes nothing. An at most below 1 means no limit.
    /// </summary>
    public void EditPromptDialog()
    {
      if (!Dialogs.ShowEditBox("Name", "The name of this input.", Name, false, out var name))
        return;
      if (!Dialogs.ShowEditBox("Prompt", "The prompt on the command line; {0} stands for the number of values given so far.", Prompt, false, out var prompt))
        return;
      if (!this.PromptNumber("At Least", "The fewest values to accept (0 makes the input optional).", AtLeast, out int atLeast))
        return;
      if (!this.PromptNumber("At Most", "The most values to accept (0 for no limit).", AtMost == int.MaxValue ? 0 : AtMost, out int atMost))
        return;

      RecordUndoEvent("Prompt");
      if (!string.IsNullOrWhiteSpace(name))
        Name = NickName = name.Trim();
      Prompt = prompt ?? string.Empty;
      AtLeast = Math.Max(0, atLeast);
      AtMost = atMost < 1 ? int.MaxValue : atMost;
    }

    /// <summary>Asks for a number in an edit box holding the current one; false when cancelled or not a number.</summary>
    public bool PromptNumber(string title, string message, double current, out double value)
    {
      value = current;
      if (!Dialogs.ShowEditBox(title, message, current.ToString("R", CultureInfo.InvariantCulture), false, out var text))
        return false;
      return double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value) || Reject(text, current, out value);
    }

    /// <summary>Asks for an integer in an edit box holding the current one; false when cancelled or not an integer.</summary>
    public bool PromptNumber(string title, string message, int current, out int value)
    {
      value = current;
      if (!Dialogs.ShowEditBox(title, message, current.ToString(CultureInfo.InvariantCulture), false, out var text))
        return false;
      return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || Reject(text, current, out value);
    }

    static bool Reject<N>(string text, N current, out N value)
    {
      Rhino.RhinoApp.WriteLine($"\"{text}\" is not a valid number; the value stays {current}.");
      value = current;
      return false;
    }

    /// <summary>Option names for presets, one per preset: A to Z, then AA, AB and so on to ZZ.</summary>
    public List<string> InitAlphabet()
    {
      var names = new List<string>();
      for (var c = 'A'; c <= 'Z'; c++)
        names.Add(c.ToString());
      for (var a = 'A'; a <= 'Z'; a++)
        for (var b = 'A'; b <= 'Z'; b++)
          names.Add(a.ToString() + b);
      return names;
    }
    #endregion

    #region Serialization
    public override bool Write(GH_IWriter writer)
    {
      writer.SetString("Prompt", Prompt);
      writer.SetInt32("AtLeast", AtLeast);
      writer.SetInt32("AtMost", AtMost);
      writer.SetBoolean("Immediate", Immediate);
      return base.Write(writer);
    }

    /// <summary>Settings missing from the file keep their defaults.</summary>
    public override bool Read(GH_IReader reader)
    {
      var prompt = Prompt;
      if (reader.TryGetString("Prompt", ref prompt))
        Prompt = prompt;
      var atLeast = AtLeast;
      if (reader.TryGetInt32("AtLeast", ref atLeast))
        AtLeast = atLeast;
      var atMost = AtMost;
      if (reader.TryGetInt32("AtMost", ref atMost))
        AtMost = atMost;
      var immediate = Immediate;
      if (reader.TryGetBoolean("Immediate", ref immediate))
        Immediate = immediate;
      return base.Read(reader);
    }
    #endregion
  }
}
