/*
 * Provides a contextual point input that, when asked to fill itself, has the user pick points in
 * Rhino with one click each. Picking ends on Enter, on Cancel or when the AtMost limit is reached.
 * Collected points are pushed into the parameter through AssignContextualData and drawn in the
 * viewport as they are picked. With Realtime on, each mouse move silently re-solves the document
 * with the cursor point appended. ToT and FromT convert between GH_Point and either a Point3d or a
 * JSON array of three numbers.
 */
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Newtonsoft.Json.Linq;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.Display;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace IOComponents.Contextual
{
  [Guid("997704BA-C1D3-4262-9090-927C81347CE6")]
  public sealed class GetPointParameter : ContextualParameter<GH_Point>, IGH_PreviewObject
  {
    /// <summary>
    /// Initializes a new instance of the GetPointParameter class.
    /// </summary>
    public GetPointParameter() : base("Get Point", "Get Point", "Contextual point input.")
    { }

    public bool Hidden { get { return m_hidden; } set { m_hidden = value; } }
    bool m_hidden;

    public bool IsPreviewCapable { get { return true; } }
    public BoundingBox ClippingBox { get { return Preview_ComputeClippingBox(); } }

    /// <summary>
    /// Defaults to true and changes only through the menu toggle or Read. It controls silent
    /// re-solves and full redraws during picking.
    /// </summary>
    public bool Realtime { get; private set; } = true;

    public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);
    /// <summary>
    /// Unlike the plane parameter, draws wires for every item.
    /// </summary>
    public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        var id = new Guid("FBAC3E32-F100-4292-8692-77240A42FD1A");
        var icon = Instances.ComponentServer.EmitObjectIcon(id);

        return ContextualParameter<GH_Point>.ContextualiseIcon(icon);
      }
    }

    protected internal override string HtmlHelp_Source()
    {
      var html = new GH_HtmlFormatter(this);
      html.Title = "Get Point Contextual Parameter";
      html.WebPageURI = "https://forum.example/";
      html.Description =

      "Contextual get parameters (ie. Get Number, Get Point, etc.) are labeled this way because they behave differently depending on the context " +
      "in which they are working. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings may only ever be used in one or the other context." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "The following settings can be controlled by right-clicking on this parameter:" +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." +
      System.Environment.NewLine +
      "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " +
      System.Environment.NewLine +
      "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " +
      System.Environment.NewLine +
      "minimum number of values to accept for this input." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." +
      System.Environment.NewLine +
      "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " +
      System.Environment.NewLine +
      "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " +
      System.Environment.NewLine +
      "values to accept for this input." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " +
      System.Environment.NewLine +
      "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input." +
      "<BR><BR>" +
      System.Environment.NewLine +
      "&#9679; <b>Realtime</b>- Toggling this value controls whether solutions are recomputed during point picks.";
      return html.HtmlFormat();
    }

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      var menu_append = Menu_AppendItem(menu, "Realtime", RealtimeClickHandler, true, Realtime);
      menu_append.ToolTipText = "Controls whether solutions are recomputed during point picks.";
    }

    private void RealtimeClickHandler(object sender, EventArgs e)
    {
      // Recorded before the flip, so undoing restores the previous setting.
      RecordUndoEvent("Realtime context");
      Realtime = !Realtime;
    }

    public override bool Write(GH_IWriter writer)
    {
      writer.SetBoolean("Realtime", Realtime);
      return base.Write(writer);
    }

    public override bool Read(GH_IReader reader)
    {
      // Starts at true, so files without the "Realtime" key keep the default.
      var realtime = true;
      reader.TryGetBoolean("Realtime", ref realtime);
      Realtime = realtime;

      return base.Read(reader);
    }

    /// <summary>
    /// Returns false when there is no document, on Cancel, or on Enter before any point is picked.
    /// Returns true once the points are assigned, or when Undo with nothing picked steps back by
    /// lowering context.SolveIndex.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc == null)
        return false;

      var points = new List<Point3d>();
      // Clears earlier contextual data first; with Realtime on, a silent solve shows that empty
      // state before picking starts.
      AssignContextualData(points);

      if (Realtime)
        doc.NewSolution(false, GH_SolutionMode.Silent);

      while (true)
      {
        // A new GetPoint is built and disposed for each click, so its options, handlers and snap
        // points are set up again every time.
        using (GetPoint gp = new GetPoint())
        {
          // int.MaxValue means there is no Undo option, so OptionIndex cannot match it. Undo is
          // offered only when there is a collected point or an earlier solve index.
          int iPointUndo = int.MaxValue;
          if (context.SolveIndex > 0 || points.Count > 0)
            iPointUndo = gp.AddOption("Undo");

          if (Realtime)
            gp.FullFrameRedrawDuringGet = true;

          // Lets Enter end picking early; this arrives below as GetResult.Nothing.
          gp.AcceptNothing(true);
          // Draws the collected points and the cursor point as small navy dots while the pick
          // runs.
          gp.DynamicDraw += (s, e) =>
          {
            e.Display.DrawPoints(points, PointStyle.RoundSimple, 5, Color.Navy);
            e.Display.DrawPoint(e.CurrentPoint, PointStyle.RoundSimple, 5, Color.Navy);
          };

          // With Realtime on, solves with the collected points plus the cursor point appended, so
          // results follow the mouse.
          gp.MouseMove += (s, e) =>
          {
            if (Realtime)
            {
              AssignContextualData(new List<Point3d>(points) { e.Point });
              doc.NewSolution(false, GH_SolutionMode.Silent);
            }
          };

          // ImpliedPrompt is formatted with the number of points collected so far.
          gp.SetCommandPrompt(string.Format(ImpliedPrompt, points.Count));

          if (points.Count > 0)
            gp.AddSnapPoints(points.ToArray());

          var res = gp.Get();

          if (res == GetResult.Cancel)
            return false;
          else if (res == GetResult.Nothing)
            break;
          else if (res == GetResult.Point)
          {
            points.Add(gp.Point());
            // Reaching AtMost ends picking, so with AtMost of 1 the first click finishes.
            if (points.Count >= AtMost)
              break;

            // Immediate assigns the points so far and runs a full, non-silent solution after each
            // click.
            if (Immediate)
            {
              AssignContextualData(points);
              doc.NewSolution(false);
            }
          }
          else if (res == GetResult.Option && gp.OptionIndex() == iPointUndo)
          {
            // Undo drops the last point and re-solves, and continue then disposes this getter and
            // prompts again. With no points but an earlier solve index, it clears the data, lowers
            // SolveIndex and returns true.
            if (points.Count > 0)
            {
              points.RemoveAt(points.Count - 1);
              AssignContextualData(points);
              doc.NewSolution(false, GH_SolutionMode.Silent);
              continue;
            }
            else if (context.SolveIndex > 0)
            {
              points.Clear();
              AssignContextualData(points);
              doc.NewSolution(false, GH_SolutionMode.Silent);
              context.SolveIndex--;
              return true;
            }
          }
        }
      }

      // Reached on Enter or at AtMost; an empty list means nothing was picked.
      if (points.Count == 0)
        return false;

      AssignContextualData(points);
      return true;
    }

    /// <summary>
    /// Accepts a Point3d directly, or a JSON array [x, y, z]; [1, 2, 3] gives the point (1, 2, 3).
    /// Anything else yields null.
    /// </summary>
    protected override GH_Point ToT(object value)
    {
      if (value is Point3d)
      {
        var pt = (Point3d)value;
        return new GH_Point(pt);
      }

      var arr = value as JArray;
      if (arr != null)
      {
        var pt = new Point3d((double)arr[0], (double)arr[1], (double)arr[2]);
        return new GH_Point(pt);
      }

      return null;
    }

    protected override object FromT(GH_Point value)
    {
      return value.Value;
    }
  }
}
