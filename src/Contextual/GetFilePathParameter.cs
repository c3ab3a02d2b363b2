/*
 * Defines a string parameter that gathers file paths through open-file dialogs. It stores a dialog
 * filter in the saved document and converts between raw values and GH_String through ToT and
 * FromT. When asked to fill itself from the document, it shows one single-select dialog per path
 * until it has AtMost paths or the user cancels. The collected list is then handed to
 * AssignContextualData, and is also passed on early whenever more picks remain and Immediate is
 * set.
 */
using GH_IO.Serialization;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using IOComponents.Properties;
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Grasshopper;

namespace IOComponents.Contextual
{
  /// <summary>
  /// Provides a Grasshopper string parameter that works across different contexts.
  /// </summary>
  [Guid("E83DD8B2-42AA-41E6-9254-882CDDEC0A2E")]
  public sealed class GetFilePathParameter : ContextualParameter<GH_String>
  {
    /// <summary>
    /// Filter string for the open-file dialog, in the "label|pattern" form; it is saved and
    /// restored by Write and Read.
    /// </summary>
    private string FileFilter { get; set; } = "All Files|*.*";

    public GetFilePathParameter()
      : base("Get File Path", "Get File Path", "Contextual file path input.")
    {
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var buOpenGuid = new Guid("06953BDA-1D37-4d58-9B38-4B3C74E54C8F");
        // The icon is fetched from the component server by that object's guid and then passed
        // through ContextualiseIcon.
        return ContextualiseIcon(Instances.ComponentServer.EmitObjectIcon(buOpenGuid));
      }
    }

    protected internal override string HtmlHelp_Source() 
    {
      GH_HtmlFormatter html_doc = new GH_HtmlFormatter(this);
      html_doc.Title = $"Get File Path Contextual Parameter";
      html_doc.WebPageURI = "https://discourse.teltera.com/";
      html_doc.Description 
        = "Contextual get parameters (ie. Get String, Get Point, etc.) " +
          "are labeled this way because they behave differently depending on the context in which they are applied. " +
          "Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +

          "<BR><BR>" + Environment.NewLine +

          "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings " +
          "may only ever be used in one or the other context." +

          "<BR><BR>" + Environment.NewLine +

          "The following settings can be controlled by right-clicking on this parameter:" +

          "<BR><BR>" + Environment.NewLine +

          "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component." +

          "<BR><BR>" + Environment.NewLine +

          "&#9679; <b>Prompt</b>- " +
          "This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." + Environment.NewLine +
          "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values."+

          "<BR><BR>" + Environment.NewLine +
          
          "&#9679; <b>At Least</b>- " +
          "This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " + Environment.NewLine +
          "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " + Environment.NewLine +
          "minimum number of values to accept for this input." +

          "<BR><BR>" + Environment.NewLine +

          "&#9679; <b>At Most</b>- " +
          "This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." + Environment.NewLine +
          "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " + Environment.NewLine +
          "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " + Environment.NewLine +
          "values to accept for this input." +

          "<BR><BR>" + Environment.NewLine +

          "&#9679; <b>Tree Access</b>- " +
          "This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " + Environment.NewLine +
          "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input.";

      return html_doc.HtmlFormat();
    }

    #region I/O
    public override bool Write(GH_IWriter writer)
    {
      // The filter is stored under the key "FileFilter" before the base class writes its own
      // state.
      writer.SetString(nameof(FileFilter), FileFilter);
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // Documents written without this key keep the default "All Files|*.*".
      if (reader.ItemExists(nameof(FileFilter)))
      {
        FileFilter = reader.GetString(nameof(FileFilter));
      }
      return base.Read(reader);
    }
    #endregion

    protected override GH_String ToT(object value)
    {
      // Strings are wrapped directly; any other value is wrapped using its ToString text, so the
      // integer 42 becomes "42".
      return value is string typed ? new GH_String(typed) : new GH_String(value.ToString());
    }

    protected override object FromT(GH_String value)
    {
      return value.Value;
    }

    /// <summary>
    /// Try to assign this data from the document directly.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      // Without an owning document there is nothing to recompute, so no dialog is shown.
      if (doc == null)
        return false;

      string prompt = "Select one existing file.";
      if (AtMost == 1) // See if we have existing data
      {
        var goos = VolatileData.AllData(true);
        foreach (IGH_Goo goo in goos)
        {
          if (goo.CastTo(out string str))
          {
            break;
          }
          break;
        }
      }
      var list = new List<string>();
      // Each pass adds at most one path. With AtMost 3, up to three dialogs appear; with AtMost
      // left at int.MaxValue, dialogs keep appearing until one is cancelled.
      while (list.Count < AtMost)
      {
        OpenFileDialog fd = new OpenFileDialog();
        fd.Multiselect = false;
        fd.Title = prompt;
        fd.Filter = FileFilter;
        // Because existence is not checked, a typed file name that does not exist is accepted and
        // returned.
        fd.CheckFileExists = false;

        if (fd.ShowDialog(Instances.DocumentEditor) == DialogResult.OK)
        {
          // Paths are normalised to absolute form before being stored.
          list.Add(Path.GetFullPath(fd.FileName));
          // Partial results are pushed only while more picks remain. With AtMost 3 and Immediate
          // set, the list is assigned and a solution is started after the first and second picks,
          // but not after the third; that final list is assigned below.
          if (list.Count < AtMost && Immediate) //Update the parameter in canvas to trigger recompute
          {
            this.AssignContextualData(list);
            doc.NewSolution(false);
          }
        }
        else
        {
          // Cancelling ends collection but keeps the paths already picked.
          break;
        }
      }
      // If the first dialog is cancelled, false is returned and the parameter's data is left
      // untouched.
      if (list.Count == 0)
        return false;

      AssignContextualData(list);
      return true;
    }
  }
}
