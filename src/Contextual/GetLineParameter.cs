/*
 * Defines a Grasshopper input parameter that gets lines from context: it builds them from Rhino
 * `Line` values or JSON objects with `from` and `to` coordinate arrays, or lets the user pick them
 * interactively in Rhino. `AutoAssignContextualData` runs a loop of two point picks per line, a
 * start and an end. It keeps a growing local list, pushes that list through `AssignContextualData`
 * and starts new document solutions as lines are added or undone. The `Realtime` flag is shared by
 * the context menu, the saved file data and the picking loop, where it turns on live recomputation
 * while the cursor moves.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.GUI.HTML;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Collections;
using Rhino.Input;
using Rhino.Input.Custom;
using Newtonsoft.Json.Linq;

namespace IOComponents.Contextual
{
  [Guid("AF519C71-7DC1-4524-B8CC-ADD5544E2EF6")]
  public sealed class GetLineParameter : ContextualParameter<GH_Line>, IGH_PreviewObject
  {
    public GetLineParameter() : base("Get Line", "Get Line", "Contextual line input.") { }

    /// <summary>
    /// Starts false, so the parameter's preview is drawn until it is hidden.
    /// </summary>
    private bool m_hidden = false;
    /// <summary>
    /// Defaults to true, and `Read` falls back to true when a saved file has no value for it.
    /// </summary>
    public bool Realtime { get; private set; } = true;

    public bool Hidden { get => m_hidden; set => m_hidden = value; }
    public bool IsPreviewCapable => true;

    /// <summary>
    /// The preview members hand their work to the base class's preview helpers.
    /// </summary>
    public BoundingBox ClippingBox => Preview_ComputeClippingBox();

    public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);

    public void DrawViewportWires(IGH_PreviewArgs args) => Preview_DrawWires(args);

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        // Takes the icon registered under this fixed id, and `ContextualiseIcon` then makes the
        // contextual version of it.
        var id = new Guid("8529DBDF-9B6F-42e9-8E1F-C7A2BDE56A70");
        var icon = Instances.ComponentServer.EmitObjectIcon(id);
        return ContextualiseIcon(icon);
      }
    }

    protected internal override string HtmlHelp_Source()
    {
      var html = new GH_HtmlFormatter(this)
      {
        Title = "Get Line Contextual Parameter",
        WebPageURI = "https://discourse.mcneel.com/",
        Description =
          "Contextual get parameters (ie. Get Number, Get Line, etc.) are labeled this way because they behave differently depending on the " +
          "context in which they are applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where " +
          "these components are used.<BR><BR>" + System.Environment.NewLine +
          "Some settings, such as the <b>At Least</b> and <b>At Most</b> values, are used in both contexts, while other settings may " +
          "only ever be used in one or the other context.<BR><BR>" + System.Environment.NewLine +
          "The following settings can be controlled by right-clicking on this parameter:<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>Name</b>- This is the name that will be assigned to the input of the Hops component.<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>Prompt</b>- This text value will become the tooltip that is displayed when you hover over this parameter on the Hops component." + System.Environment.NewLine +
          "In the context of the Grasshopper Player, this text value will be displayed in the Rhino command line when asked to select one or multiple values.<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>At Least</b>- This value defines the minimum number of elements expected to be passed into this paramater on the Hops component. A value of zero will " + System.Environment.NewLine +
          "tell the Hops component that this input parameter is Optional. In the context of the Grasshopper Player, this value will define the " + System.Environment.NewLine +
          "minimum number of values to accept for this input.<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>At Most</b>- This value defines the maximum number of elements expected to be passed into this parameter on the Hops component (Default = 1)." + System.Environment.NewLine +
          "If this value is set to 1, the Hops component will treat this input as Item Access. However, if this value is more than one (or unset) the " + System.Environment.NewLine +
          "Hops component will treat this input as List Access. In the context of the Grasshopper Player, this value will define the maximum number of " + System.Environment.NewLine +
          "values to accept for this input.<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>Tree Access</b>- This value is only used for Hops/Rhino.Compute. Setting this value to True will indicate that you want the Hops component " + System.Environment.NewLine +
          "to treat this input as having DataTree Access. When set to True, this value will supercede any value set in the At Most input.<BR><BR>" + System.Environment.NewLine +
          "&#9679; <b>Realtime</b>- Toggling this value controls whether solutions are recomputed during line picking."
      };
      return html.HtmlFormat();
    }

    /// <summary>
    /// Returns null for any other input, including a `JObject` that lacks either key.
    /// </summary>
    protected override GH_Line ToT(object value)
    {
      if (value is Line line)
        return new GH_Line(line);

      // Expects each key to hold at least three numbers (x, y, z). For example,
      // `{"from":[0,0,0],"to":[1,2,3]}` gives a line from (0,0,0) to (1,2,3).
      if (value is JObject obj && obj.TryGetValue("from", out JToken fromToken) && obj.TryGetValue("to", out JToken toToken))
      {
        var start = new Point3d((double)fromToken[0], (double)fromToken[1], (double)fromToken[2]);
        var end = new Point3d((double)toToken[0], (double)toToken[1], (double)toToken[2]);
        return new GH_Line(new Line(start, end));
      }

      return null;
    }

    protected override object FromT(GH_Line value) => value.Value;

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      var item = Menu_AppendItem(menu, "Realtime", RealtimeClickHandler, true, Realtime);
      item.ToolTipText = "Controls whether solutions are recomputed during point picks.";
    }

    private void RealtimeClickHandler(object sender, EventArgs e)
    {
      RecordUndoEvent("Realtime context");
      Realtime = !Realtime;
    }

    public override bool Write(GH_IO.Serialization.GH_IWriter writer)
    {
      // Saves the flag under the key "Realtime", the same key `Read` looks up.
      writer.SetBoolean(nameof(Realtime), Realtime);
      return base.Write(writer);
    }

    public override bool Read(GH_IO.Serialization.GH_IReader reader)
    {
      // A file saved without this key keeps the default of true.
      bool realtime = true;
      reader.TryGetBoolean(nameof(Realtime), ref realtime);
      Realtime = realtime;
      return base.Read(reader);
    }

    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc is null)
        return false;

      // Holds the lines picked so far. It is assigned empty before picking starts, and later
      // changes are pushed to the parameter through `AssignContextualData`.
      var lines = new List<Line>();
      AssignContextualData(lines);

      GetResult rc;
      // Each pass makes a new `GetPoint` for one line, so the options, snap points and
      // `startPoint` are all reset for every line.
      while (true)
      {
        using (var go = new GetPoint())
        {
          // Endpoints are stored in pairs: line i puts its start at index 2i and its end at 2i+1.
          var snapPoints = new Point3d[lines.Count * 2];
          for (int i = 0; i < lines.Count; i++)
          {
            snapPoints[i * 2] = lines[i].From;
            snapPoints[i * 2 + 1] = lines[i].To;
          }
          if (snapPoints.Length > 0)
            go.AddSnapPoints(snapPoints);

          // `int.MaxValue` never matches a real option index, so undo checks fail when no Undo
          // option was added.
          int undoOption = int.MaxValue;
          // Undo is offered only when there is something to step back over: a line already picked,
          // or an earlier solve step.
          if (context.SolveIndex > 0 || lines.Count > 0)
            undoOption = go.AddOption("Undo");

          var startPoint = Point3d.Unset;

          go.DynamicDraw += (object s, GetPointDrawEventArgs e) =>
          {
            // Space for every endpoint plus the cursor, and one more slot for the start point once
            // it is picked. For example, two lines and a start point give 6 slots: indices 0–3 are
            // endpoints, 4 is the start and 5 is the cursor.
            int count = (lines.Count * 2) + 1;
            if (startPoint.IsValid)
              count += 1;
            var points = new Point3d[count];
            for (int i = 0; i < lines.Count; i++)
            {
              points[i * 2] = lines[i].From;
              points[i * 2 + 1] = lines[i].To;
            }
            if (startPoint.IsValid)
              points[points.Length - 2] = startPoint;

            points[points.Length - 1] = e.CurrentPoint;

            // Draws only the finished lines; the line that is still being drawn comes from
            // `DrawLineFromPoint` during the second pick.
            e.Display.DrawLines(lines, Color.Navy);
            e.Display.DrawPoints(points, PointStyle.X, 5, Color.Navy);

          };

          if (Realtime)
            go.FullFrameRedrawDuringGet = true;

          go.AcceptNothing(true);
          go.MouseMove += (object s, GetPointMouseEventArgs e) =>
          {
            // Only runs once a start point exists. The finished lines plus a temporary line to the
            // cursor are assigned, and a silent solution runs without expiring every object.
            if (Realtime)
            {
              if (startPoint.IsValid)
              {
                AssignContextualData(new List<Line>(lines) { new Line(startPoint, e.Point) });
                doc.NewSolution(expireAllObjects: false, mode: GH_SolutionMode.Silent);
              }
            }
          };

          go.SetCommandPrompt(string.Format(ImpliedPrompt, lines.Count));

          if (lines.Count > 0)
          {
            var existingSnap = new Point3d[lines.Count * 2];
            for (int i = 0; i < lines.Count; i++)
            {
              existingSnap[i * 2] = lines[i].From;
              existingSnap[i * 2 + 1] = lines[i].To;
            }
            go.AddSnapPoints(existingSnap);
          }
          // First pick, which gets the start point. Cancel aborts with false, and Enter (accepting
          // nothing) ends the whole picking session.
          rc = go.Get();
          if (rc == GetResult.Cancel)
            return false;

          if (rc == GetResult.Nothing)
            break;

          if (rc == GetResult.Point)
            startPoint = go.Point();

          // Undo removes the most recent line and asks for a new one. With no lines left but an
          // earlier solve step, it clears the data, moves `SolveIndex` back one step and reports
          // success.
          if (rc == GetResult.Option && undoOption == go.OptionIndex())
          {
            if (lines.Count > 0)
            {
              lines.RemoveAt(lines.Count - 1);
              AssignContextualData(lines);
              doc.NewSolution(false, GH_SolutionMode.Silent);
              continue;
            }
            else if (context.SolveIndex > 0)
            {
              lines.Clear();
              AssignContextualData(lines);
              doc.NewSolution(false, GH_SolutionMode.Silent);
              context.SolveIndex -= 1;
              return true;
            }
          }

          // Any result that is not a point, such as an option that is not Undo, ends the pick with
          // false.
          if (!startPoint.IsValid)
            return false;

          // Second pick, which gets the end point, with a line drawn from the start point to the
          // cursor.
          go.SetBasePoint(startPoint, true);
          go.DrawLineFromPoint(startPoint, true);
          rc = go.Get();

          if (rc == GetResult.Cancel)
            return false;

          if (rc == GetResult.Nothing)
            break;

          if (rc == GetResult.Point)
          {
            lines.Add(new Line(startPoint, go.Point()));

            // Stops as soon as the limit is reached; for example, an `AtMost` of 1 ends the loop
            // after the first line.
            if (lines.Count >= AtMost)
              break;

            // Runs a normal, non-silent solution after each finished line when `Immediate` is set.
            if (Immediate)
            {
              AssignContextualData(lines);
              doc.NewSolution(false);
            }
          }

          // Choosing Undo during the second pick re-solves with the current lines. The next pass
          // starts a new `startPoint`, so the picked start point is dropped.
          if (rc == GetResult.Option && undoOption == go.OptionIndex())
          {
            AssignContextualData(lines);
            doc.NewSolution(false, GH_SolutionMode.Silent);
          }
        }
      }

      // Finishing with no lines counts as failure, so empty input is never assigned.
      if (lines.Count == 0)
        return false;

      AssignContextualData(lines);
      return true;
    }
  }
}
