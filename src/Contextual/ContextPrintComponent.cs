/*
 * Offers a Grasshopper component with one text tree input, no outputs and a solve step that does
 * nothing, so the wired text stays in the input's volatile data. Code outside the canvas can find
 * the component through IsContextPrinter. It reads the text either item by item through
 * GetContextualStrings or as one block through GetContextualMultilineString.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using GH_IO.Serialization;
using System.Runtime.InteropServices;
using IOComponents.Properties;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Special;

namespace IOComponents.Contextual
{
  [Guid("73215EC5-0EB5-4F85-9E07-B09C4590CE2B")]
  public sealed class ContextPrintComponent : GH_Component
  {
    public ContextPrintComponent() : base("Context Print", "C-Print", "Textual data to print at the end of the GrasshopperPlayer command.", "Params", "Util")
    {

    }

    /// <summary>
    /// Places the component in the fifth panel section and flags it as obscure.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    public override Guid ComponentGuid => GetType().GUID;

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        return ContextualParameter<GH_Boolean>.ContextualiseIcon(Resources.PrintContextual_24x24);
      }
    }

    protected internal override string HtmlHelp_Source()
    {
      var html = new GH_HtmlFormatter(this);
      html.Title = "Context Print Component";
      html.WebPageURI = "https://forum.example/";
      html.Description = "Like the other contextual get parameters, the Context Print component behaves differently " +
      System.Environment.NewLine +
      "depending on where it is being applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where this component is used." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "If used in the context of the Grasshopper Player, this component will open a modal dialog and display " +
      System.Environment.NewLine +
      "text data passed into this component inside the form. Alternatively, if used in the context of Hops and Rhino.Compute " +
      System.Environment.NewLine +
      "this component will become an output parameter on the Hops component. Any data passed into this component will be returned " +
      System.Environment.NewLine +
      "to the output parameter on the Hops component when an HTTP response is receieved.";
      return html.HtmlFormat();
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Tree access keeps the branch structure in VolatileData; both getters below flatten it.
      pManager.AddTextParameter("Text", "Tx", "Text for printing.", GH_ParamAccess.tree);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {

    }

    /// <summary>
    /// Lazily yields ToString of every non-null item from all branches, in branch order. Yields
    /// nothing when there is no volatile data.
    /// </summary>
    public IEnumerable<string> GetContextualStrings()
    {
      var geometry = Params.Input[0].VolatileData;

      if (geometry == null)
        yield break;

      foreach (var item in geometry.AllData(true))
        yield return item.ToString();
    }

    /// <summary>
    /// Always returns true; callers can query it to recognise this component.
    /// </summary>
    public bool IsContextPrinter()
    {
      return true;
    }

    /// <summary>
    /// Joins the same items as GetContextualStrings, each followed by a line break. Items "a" and
    /// "b" give a, newline, b, newline, so the result always ends with a newline. Returns an empty
    /// string when there is no volatile data.
    /// </summary>
    public string GetContextualMultilineString()
    {
      var geometry = Params.Input[0].VolatileData;

      if (geometry == null)
        return string.Empty;

      var sb = new StringBuilder();

      foreach (var item in geometry.AllData(true))
        sb.AppendLine(item.ToString());

      return sb.ToString();
    }


    /// <summary>
    /// Does nothing; the text is read from the input parameter by the getters above.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess access)
    {
      return;
    }
  }
}
