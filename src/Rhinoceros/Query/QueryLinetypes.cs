/*
 * Lists the non-deleted linetypes of the current Rhino document, plus Continuous, as a Grasshopper
 * component, optionally filtered by name using the matching method set on the input parameter.
 * SolveInstance builds a lazy query over the linetype table, and LinetypeTableEvent re-solves the
 * component only when a change in a relevant document could alter that filtered list. Context menu
 * items add a fixed set of default linetypes, import linetypes from a .lin file, or open Rhino's
 * document linetype settings. The first two skip names already present and put their additions in
 * one undo step.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using System.Drawing;
using Eto.Forms;
using Grasshopper;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using DialogResult = Eto.Forms.DialogResult;

namespace IOComponents.Rhinoceros.Query
{
  public sealed class QueryLinetypes : QueryContent
  {
    public override Guid ComponentGuid => new Guid("{7E266319-A439-481E-AFA5-DAA09AB97417}");
    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryLinetype");

    public QueryLinetypes()
      : base(
        name: "Query Model Linetypes",
        nickname: "Linetypes",
        description: "Query a Rhino document for all available linetypes",
        ModuleOptions.ComponentsCategory,
        ModuleOptions.DraftingSubcategory)
    { }

    /// <summary>
    /// Definitions are shared by every instance. Input 0 is the name filter and output 0 the
    /// linetype list, matching the indexes used in SolveInstance and LinetypeTableEvent.
    /// </summary>
    static QueryLinetypes()
    {
      inputs = new[]
      {
        new ParamDefinition(new Param_MatchText
        {
          Name = "Name",
          NickName = "N",
          Description = "Name filter. Right-click on this parameter to set the matching method.",
          Optional = true
        })
      };

      outputs = new[]
      {
        new ParamDefinition(new Param_ModelLinetype
        {
          Name = "Linetypes",
          NickName = "L",
          Description = "The resultant list of available linetypes in the model.",
          Access = GH_ParamAccess.list
        })
      };
    }

    static readonly ParamDefinition[] inputs;
    static readonly ParamDefinition[] outputs;

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      var doc = CurrentDocument;
      if (doc is null) return;

      var i = 0;

      // When TryGetData fails, the solve stops without output.
      if (!TryGetData<string>(DA, inputs[i++].Param.Name, out var name))
        return;

      var param = Params.Input[0] as Param_MatchText;

      // The query is lazy and only enumerated inside SetDataList below, so this scope stays open
      // while linetypes are read and converted.
      using var scope = ModelManifest.SynchronizedScope(ExpireOnModelEvent);

      var linetypes = doc.Linetypes
        .Where(x => !x.IsDeleted && PassFilter(x, name, param))
        .Select(x => (Grasshopper.Rhinoceros.Drafting.ModelLinetype)x);
      // Continuous is not taken from doc.Linetypes here. It is checked against the same filter
      // and, when it passes, placed first in the list.
      if (PassFilter(Grasshopper.Rhinoceros.Drafting.ModelLinetype.Continuous, name, param))
        linetypes = linetypes.Prepend(Grasshopper.Rhinoceros.Drafting.ModelLinetype.Continuous);

      DA.SetDataList(0, linetypes.TakeWhileIsNotEscapeKeyDown(this));
    }

    protected override void AddModelHandlers()
    {
      base.AddModelHandlers();
      RhinoDoc.LinetypeTableEvent += LinetypeTableEvent;
    }

    protected override void RemoveModelHandlers()
    {
      RhinoDoc.LinetypeTableEvent -= LinetypeTableEvent;
      base.RemoveModelHandlers();
    }

    /// <summary>
    /// Filters linetype table changes so that only those able to alter this component's output
    /// re-solve it.
    /// </summary>
    void LinetypeTableEvent(object sender, LinetypeTableEventArgs e)
    {
      // Nothing needs refreshing before the first solve.
      if (Phase == GH_SolutionPhase.Blank)
        return;

      // Event kinds ordered after Modified in LinetypeTableEventType are ignored.
      if (e.EventType > LinetypeTableEventType.Modified)
        return;

      // Other documents and reference linetypes, in either the old or the new state, are not
      // tracked.
      if (!IsRelevantDocument(e.Document) || (
          e.NewState?.IsReference == true ||
          e.OldState?.IsReference == true))
        return;

      var param = Params.Input[0] as Param_MatchText;
      var data = param.VolatileData;

      // A change counts when any filter value matches either state. Renaming linetype A to B under
      // filter A matches only the old state, yet A must leave the output, so it refreshes.
      if (!data.IsEmpty)
      {
        foreach (GH_String goo in data.AllData(true))
        {
          if (PassFilter(e.NewState, goo.Value, param) ||
              PassFilter(e.OldState, goo.Value, param))
          {
            DocumentModified(e.Document);
            break;
          }
        }
      }
      else
      {
        // Without a filter, every relevant change affects the list.
        DocumentModified(e.Document);
      }
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      Menu_AppendItem(menu, "Add Default Linetypes", Menu_AddDefaultLinetypes);
      Menu_AppendItem(menu, "Import Linetypes…", Menu_ImportLinetypes);
      Menu_AppendItem(menu, "Manage Document Linetypes…", Menu_DocumentLinetypes);
    }

    void Menu_AddDefaultLinetypes(object sender, EventArgs e)
    {
      var doc = ActiveDocument;
      if (doc is null)
        return;

      var anames = new[]
      {
        ModelLinetype.Hidden,
        ModelLinetype.Dashed,
        ModelLinetype.DashDot,
        ModelLinetype.Center,
        ModelLinetype.Border,
        ModelLinetype.Dots
      };

      if (anames is null)
        return;

      // Declared with using var, the undo record stays open until the method returns, so all
      // additions below form one undo step.
      using var record = new RhinoDocUndoRecord(doc, "Add Default Linetypes");

      foreach (var name in anames)
      {
        // Find returns a negative index when no linetype has that name, so only missing defaults
        // are added.
        if (doc.Linetypes.Find((string)name.Path) < 0)
          doc.Linetypes.Add(linetype: name.ToLinetype());
      }
    }

    void Menu_ImportLinetypes(object sender, EventArgs e)
    {
      var doc = ActiveDocument;
      if (doc is null)
        return;

      using var dialog = new OpenFileDialog
      {
        Title = "Select a file",
        MultiSelect = false,
        CheckFileExists = true
      };
      dialog.Filters.Add(new FileFilter("Linetype Files (*.lin)", ".lin"));

      if (dialog.ShowDialog(Instances.EtoDocumentEditor) != DialogResult.Ok)
        return;

      // Each linetype read from the chosen file is added only when its name is not already in the
      // document.
      var names = Linetype.ReadFromFile(dialog.FileName);

      if (names is null)
        return;

      using var record = new RhinoDocUndoRecord(doc, "Import Linetypes");

      foreach (var name in names)
      {
        if (doc.Linetypes.Find(name.Name) < 0)
          doc.Linetypes.Add(name);
      }
    }

    void Menu_DocumentLinetypes(object sender, EventArgs e)
    {
      var doc = ActiveDocument;
      if (doc is null)
        return;

      // Opens the linetypes section of Rhino's command-line document properties page for this
      // document, addressed by its runtime serial number, without echoing the script.
      RhinoApp.RunScript(doc.RuntimeSerialNumber, "!_-DocumentPropertiesPage _Linetypes", false);
    }
  }
}
