/*
 * Shows Rhino viewport controls as bordered panels placed directly on the Grasshopper canvas, one
 * panel per solve iteration, each positioned and sized by the inputs. The panel list persists
 * across solutions: BeforeSolveInstance resets a use counter, SolveInstance reuses or creates the
 * panel for each iteration index and counts it, and AfterSolveInstance removes and disposes panels
 * past that count. The panel set therefore shrinks to match the latest data.
 */
using RhinoWindows.Forms.Controls;

using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;

using Grasshopper;
using Grasshopper.Kernel;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Viewports
{
  /// <summary>
  /// ComponentGuid reads this attribute through GetType().GUID, so changing it changes the
  /// component's identity.
  /// </summary>
  [Guid("B78D95BC-DFFB-414C-B177-C611C92580B9")]
  public class Component_ViewportDisplay : GH_Component
  {
    //ZUI:
    public override Guid ComponentGuid => GetType().GUID;
    public override GH_Exposure Exposure => GH_Exposure.hidden;

    public Component_ViewportDisplay()
      : base
      (
        "Viewport Display",
        "Viewport Display",
        "Display viewport on canvas",
        "Display",
        "Viewport"
      )
    { }

    protected override void RegisterInputParams(GH_InputParamManager pManager)
    {
      pManager.AddBooleanParameter("Visible", "V", "Show viewport", GH_ParamAccess.item, true);
      pManager.AddIntegerParameter("Left", "L", "Viewport left", GH_ParamAccess.item, 0);
      pManager.AddIntegerParameter("Top", "T", "Viewport top", GH_ParamAccess.item, 0);
      // Width and Height have no defaults, so an iteration without them returns before touching
      // any panel.
      pManager.AddIntegerParameter("Width", "W", "Viewport width", GH_ParamAccess.item);
      pManager.AddIntegerParameter("Height", "H", "Viewport height", GH_ParamAccess.item);
    }
    protected override void RegisterOutputParams(GH_OutputParamManager pManager) { }

    /// <summary>
    /// Panels are indexed by iteration; m_used_count counts the iterations in the current solution
    /// that received all inputs.
    /// </summary>
    List<Tuple<Panel, ViewportControl>> m_items = new List<Tuple<Panel, ViewportControl>>();
    int m_used_count;

    protected override void BeforeSolveInstance()
    {
      m_used_count = 0;
      base.BeforeSolveInstance();
    }
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var visible = true;
      var left = 0;
      var top = 0;
      var width = 0;
      var height = 0;

      if (!DA.GetData(0, ref visible) ||
        !DA.GetData(1, ref left) ||
        !DA.GetData(2, ref top) ||
        !DA.GetData(3, ref width) ||
        !DA.GetData(4, ref height))
        return;

      Panel panel = null;

      // A panel is created only when none exists yet for this iteration index. A first solve with
      // three iterations creates three, and a later solve with one reuses the first.
      if (m_items.Count < DA.Iteration + 1)
      {
        var control = new ViewportControl() { Dock = DockStyle.Fill };

        panel = new Panel
        {
          BorderStyle = BorderStyle.FixedSingle,
        };

        panel.Controls.Add(control);
        Instances.ActiveCanvas.Controls.Add(panel);
        panel.Show();

        m_items.Add(new Tuple<Panel, ViewportControl>(panel, control));

        control.Viewport.Name = "GH_HACK";
      }
      else
        panel = m_items[DA.Iteration].Item1;

      m_used_count++;

      panel.Visible = visible;
      panel.Location = new Point(left, top);
      panel.Size = new Size(width, height);
    }

    protected override void AfterSolveInstance()
    {
      // Continuing the example, the later one-iteration solve takes the second and third panels
      // off the canvas and disposes them before the list is trimmed.
      for(int i = m_used_count; i < m_items.Count; ++i)
      {
        var panel = m_items[i].Item1;
        Instances.ActiveCanvas.Controls.Remove(panel);
        panel.Hide();
        panel.Dispose();
      }

      var used_count = m_used_count;
      var rm_count = m_items.Count - used_count;
      if(rm_count > 0) 
        m_items.RemoveRange(used_count, rm_count);

      base.AfterSolveInstance();
    }
  }
}
