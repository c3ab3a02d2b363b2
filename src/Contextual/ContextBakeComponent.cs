/*
 * Offers a Grasshopper component with one tree-access input, no outputs and a solve step that does
 * nothing, so whatever is wired into it stays in the input parameter's volatile data. Code outside
 * the canvas can find the component through IsContextBaker and read that data through
 * GetContextualGeometry. It can also bake the data through BakeGeometry, which hands the request
 * to the input parameter.
 */
using System;
using System.Collections.Generic;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using GH_IO.Serialization;
using Rhino.Geometry;
using Rhino.Display;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel.Special;

namespace IOComponents.Contextual
{
  [Guid("AE2531B4-BAB2-4BB1-B5BF-F2143D10C132")]
  public sealed class ContextBakeComponent : GH_Component
  {
    public ContextBakeComponent() : base("Context Bake", "C-Bake", "Content for baking at the end of the GrasshopperPlayer command or with Hops and Rhino.Compute.", "Params", "Util")
    {

    }

    /// <summary>
    /// Places the component in the fifth panel section and flags it as obscure.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;
    /// <summary>
    /// Returns the id from the class's Guid attribute, so the component id always matches that
    /// attribute.
    /// </summary>
    public override Guid ComponentGuid => GetType().GUID;

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        return ContextualParameter<GH_Boolean>.ContextualiseIcon(Grasshopper.Instances.BakeIcon24);
      }
    }

    protected internal override string HtmlHelp_Source()
    {
      var html = new GH_HtmlFormatter(this);
      html.Title = "Context Bake Component";
      html.WebPageURI = "https://forum.example/";
      html.Description = "Like the other contextual get parameters, the Context Bake component behaves differently " +
      System.Environment.NewLine +
      "depending on where it is being applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where this component is used." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "If used in the context of the Grasshopper Player, this component will bake geometry into " +
      System.Environment.NewLine +
      "the active Rhino Document at the end of command. Alternatively, if used in the context of Hops and Rhino.Compute " +
      System.Environment.NewLine +
      "this component will become an output parameter on the Hops component. Any data passed into this component will be returned " +
      System.Environment.NewLine +
      "to the output parameter on the Hops component when an HTTP response is receieved.";
      return html.HtmlFormat();
    }

    public override bool Write(GH_IWriter writer)
    {
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      return base.Read(reader);
    }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      // Tree access keeps the incoming branch structure intact in VolatileData.
      pManager.AddGenericParameter("Content", string.Empty, "Content to collect for baking", GH_ParamAccess.tree);
    }

    protected override void RegisterOutputParams(GH_OutputParamManager pManager)
    {

    }

    /// <summary>
    /// Lazily yields every non-null item from all branches, in branch order, because AllData(true)
    /// skips nulls. Yields nothing when the input has no volatile data.
    /// </summary>
    public IEnumerable<IGH_Goo> GetContextualGeometry()
    {
      var geometry = Params.Input[0].VolatileData;

      if (geometry == null)
        yield break;

      foreach (var item in geometry.AllData(true))
        yield return item;
    }

    /// <summary>
    /// Always returns true; callers can query it to recognise this component.
    /// </summary>
    public bool IsContextBaker()
    {
      return true;
    }

    /// <summary>
    /// Does nothing; the content is read straight from the input parameter instead.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess access)
    {
      return;
    }

    /// <summary>
    /// Bakes only when the input parameter supports baking; otherwise no objects are added and
    /// obj_ids is left as it was.
    /// </summary>
    public override void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
    {
      if (Params.Input[0] is IGH_BakeAwareObject bake)
        bake.BakeGeometry(doc, att, obj_ids);
    }
  }
}
