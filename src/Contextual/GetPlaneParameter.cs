/*
 * Provides a contextual plane input that, when asked to fill itself, has the user pick planes in
 * Rhino one after another. Each plane takes three clicks: origin, x-axis point, then y-axis point.
 * Finished planes are pushed into the parameter through AssignContextualData. With Realtime on,
 * each mouse move silently re-solves the document so downstream results follow the cursor, and the
 * wire preview leaves out the last plane of each branch. ToT and FromT convert between GH_Plane
 * and either a Plane or a JSON array of three coordinate triples.
 */
using Grasshopper;
using Grasshopper.Getters;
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
  [Guid("88bd0e1d-363a-469f-9104-57d3aac5d6b8")]
  public sealed class GetPlaneParameter : ContextualParameter<GH_Plane>, IGH_PreviewObject
  {
    /// <summary>
    /// Initializes a new instance of the GetPlaneParameter class.
    /// </summary>
    public GetPlaneParameter() : base("Get Plane", "Get Plane", "Contextual plane input.")
    { }

    public bool Hidden { get { return m_hidden; } set { m_hidden = value; } }
    bool m_hidden;

    public bool IsPreviewCapable { get { return true; } }
    public BoundingBox ClippingBox { get { return Preview_ComputeClippingBox(); } }

    /// <summary>
    /// Defaults to true and changes only through the menu toggle or Read. It controls silent
    /// re-solves during picking and the skipped last item in the wire preview.
    /// </summary>
    public bool Realtime { get; private set; } = true;

    public void DrawViewportMeshes(IGH_PreviewArgs args) => Preview_DrawMeshes(args);

    public void DrawViewportWires(IGH_PreviewArgs args)
    {
      // Draws nothing when the parameter holds no data or is locked.
      if (m_data.IsEmpty)
        return;

      if (Locked)
        return;

      GH_PreviewWireArgs pla;

      if (Attributes.GetTopLevel.Selected)
        pla = new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour_Selected, args.DefaultCurveThickness);
      else
        pla = new GH_PreviewWireArgs(args.Viewport, args.Display, args.WireColour, args.DefaultCurveThickness);

      foreach (var branch in m_data.Branches)
      {
        // s is set once, when the loop starts. With Realtime on it is 1, so the last item of each
        // branch is skipped; during picking that slot holds the tentative plane appended by the
        // mouse-move handler. For a branch of 3 planes, i runs 0..1 with Realtime on and 0..2 with
        // it off.
        for (int s = Realtime != false ? 1 : 0, i = 0; i < branch.Count - s; i++)
        {
          var ghp = branch[i];
          if (ghp != null)
            ghp.DrawViewportWires(pla);
        }
      }
    }

    protected override Bitmap Internal_Icon_24x24
    {
      get
      {
        // Takes the icon the component server emits for this id and passes it through
        // ContextualiseIcon.
        var id = new Guid("4F8984C4-7C7A-4d69-B0A2-183CBB330D20");
        var icon = Instances.ComponentServer.EmitObjectIcon(id);

        return ContextualParameter<GH_Plane>.ContextualiseIcon(icon);
      }
    }

    protected internal override string HtmlHelp_Source()
    {
      var html = new GH_HtmlFormatter(this);
      html.Title = "Get Plane Contextual Parameter";
      html.WebPageURI = "https://forum.example/";
      html.Description = "Contextual get parameters (ie. Get Number, Get Plane, etc.) are labeled this way because they behave differently depending on the " +
      "context in which they are applied. Currently, the Grasshopper Player and Hops/Rhino.Compute are the two main contexts where these components are used." +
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
      "&#9679; <b>Realtime</b>- Toggling this value controls whether solutions are recomputed during plane picking.";
      return html.HtmlFormat();
    }

    protected override void Menu_AppendContextualItems(ToolStripDropDown menu)
    {
      var menu_append = Menu_AppendItem(menu, "Realtime", RealtimeClickHandler, true, Realtime);
      menu_append.ToolTipText = "Controls whether solutions are recomputed during plane picking.";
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
    /// Returns false when there is no document, on Cancel, or on Enter before any plane is
    /// finished. Returns true once the planes are assigned, or when Undo with nothing picked steps
    /// back by lowering context.SolveIndex.
    /// </summary>
    public override bool AutoAssignContextualData(GH_ParameterContext context)
    {
      var doc = OnPingDocument();
      if (doc == null)
        return false;

      var planes = new List<Plane>();
      // Clears earlier contextual data first; with Realtime on, a silent solve shows that empty
      // state before picking starts.
      AssignContextualData(planes);

      if (Realtime)
        doc.NewSolution(false, GH_SolutionMode.Silent);

      // Carries the plane under construction across the three stages; it stays Unset until an
      // origin is picked.
      var pl = Plane.Unset;

      while (true)
      {
        GetPoint gp = null;

        // One pass builds one plane: stage 0 picks the origin, stage 1 the x-axis point and stage
        // 2 the y-axis point. After stage 2 the while loop starts a fresh pass at stage 0.
        for (int i = 0; i <= 2; ++i)
        {
          switch (i)
          {
            case 0:
              gp = new GH_PlaneGetter.GetPlaneOrigin();
              break;
            case 1:
              gp = new GH_PlaneGetter.GetPlaneXAxis(pl);
              break;
            case 2:
              gp = new GH_PlaneGetter.GetPlaneYAxis(pl);
              break;
          }

          // int.MaxValue means there is no Undo option, so OptionIndex cannot match it. Undo is
          // offered only when there is something to step back to: a finished plane or an earlier
          // solve index.
          int iPointUndo = int.MaxValue;
          if (context.SolveIndex > 0 || planes.Count > 0)
            iPointUndo = gp.AddOption("Undo");

          if (Realtime)
            gp.FullFrameRedrawDuringGet = true;

          // Lets Enter end the input early; this arrives below as GetResult.Nothing.
          gp.AcceptNothing(true);
          // With Realtime on, builds a tentative plane from the cursor for the current stage. It
          // then solves with the finished planes plus that plane appended last, which is the item
          // DrawViewportWires leaves out.
          gp.MouseMove += (s, e) =>
          {
            if (Realtime)
            {
              Plane tempP = pl;

              switch (i)
              {
                case 0:
                  // The origin stage places a plane at the cursor, with its normal taken from the
                  // active viewport's construction plane.
                  tempP = new Plane(gp.Point(), Instances.ActiveRhinoDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().Normal);
                  break;
                case 1:
                  tempP = GH_PlaneGetter.RotatePlaneX(pl, gp.Point());
                  break;
                case 2:
                  tempP = GH_PlaneGetter.RotatePlaneY(pl, gp.Point());
                  break;
              }

              AssignContextualData(new List<Plane>(planes) { tempP });
              doc.NewSolution(false, GH_SolutionMode.Silent);
            }
          };

          // ImpliedPrompt is formatted with the number of finished planes.
          gp.SetCommandPrompt(string.Format(ImpliedPrompt, planes.Count));

          // Origins of finished planes become snap targets.
          if (planes.Count > 0)
            gp.AddSnapPoints(planes.Select(x => x.Origin).ToArray());

          var res = gp.Get();
          if (res == GetResult.Cancel)
            return false;
          else if (res == GetResult.Nothing)
          {
            // Enter with no finished plane fails, and a partly built plane (origin or x-axis only)
            // is dropped.
            if (planes.Count == 0)
              return false;

            AssignContextualData(planes);
            return true;
          }
          else if (res == GetResult.Point)
          {
            switch (i)
            {
              case 0:
                pl = new Plane(gp.Point(), Instances.ActiveRhinoDoc.Views.ActiveView.ActiveViewport.ConstructionPlane().Normal);
                break;
              case 1:
                pl = GH_PlaneGetter.RotatePlaneX(pl, gp.Point());
                break;
              case 2:
                pl = GH_PlaneGetter.RotatePlaneY(pl, gp.Point());
                break;
            }

            // Only the y-axis stage completes a plane. Reaching AtMost ends picking, so with
            // AtMost of 1 the first finished plane returns at once.
            if (i == 2)
            {
              planes.Add(pl);
              if (planes.Count >= AtMost)
              {
                if (planes.Count == 0)
                  return false;

                AssignContextualData(planes);
                return true;
              }

              // Immediate assigns the planes so far and runs a full, non-silent solution after
              // each finished plane.
              if (Immediate)
              {
                AssignContextualData(planes);
                doc.NewSolution(false);
              }
            }
          }
          else if (res == GetResult.Option && gp.OptionIndex() == iPointUndo)
          {
            // At the origin stage, Undo removes the last finished plane. If none is left but there
            // is an earlier solve index, it clears the data, lowers SolveIndex and returns true.
            // At later stages, i -= 2 plus the loop's ++i steps back one stage, e.g. from the
            // y-axis stage (2) to the x-axis stage (1).
            if (i == 0)
            {
              if (planes.Count > 0)
              {
                planes.RemoveAt(planes.Count - 1);
                AssignContextualData(planes);
                doc.NewSolution(false, GH_SolutionMode.Silent);
              }
              else if (context.SolveIndex > 0)
              {
                planes.Clear();
                AssignContextualData(planes);
                doc.NewSolution(false, GH_SolutionMode.Silent);
                context.SolveIndex--;
                return true;
              }
              // Cancels out the loop's ++i, so the origin stage is prompted again.
              --i;
            }
            else i -= 2;
          }
        }
      }
    }

    /// <summary>
    /// Accepts a Plane directly, or a JSON array of three [x, y, z] arrays read as origin, x-axis
    /// and y-axis. [[0,0,0],[1,0,0],[0,1,0]] gives a plane at the world origin spanned by world X
    /// and Y. Anything else yields null.
    /// </summary>
    protected override GH_Plane ToT(object value)
    {
      if (value is Plane)
      {
        var pt = (Plane)value;
        return new GH_Plane(pt);
      }

      var arr = value as JArray;
      if (arr != null)
      {
        var origin = new Point3d((double)((JArray)arr[0])[0], (double)((JArray)arr[0])[1], (double)((JArray)arr[0])[2]);
        var xAxis = new Vector3d((double)((JArray)arr[1])[0], (double)((JArray)arr[1])[1], (double)((JArray)arr[1])[2]);
        var yAxis = new Vector3d((double)((JArray)arr[2])[0], (double)((JArray)arr[2])[1], (double)((JArray)arr[2])[2]);

        return new GH_Plane(new Plane(origin, xAxis, yAxis));
      }
      return null;
    }

    protected override object FromT(GH_Plane value)
    {
      return value.Value;
    }
  }
}
