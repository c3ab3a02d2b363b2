/*
 * Lists the non-deleted hatch patterns of the current Rhino document as a Grasshopper component,
 * optionally filtered by name using the matching method set on the input parameter. SolveInstance
 * builds a lazy query over the hatch pattern table, and HatchPatternTableEvent re-solves the
 * component only when a change could alter that filtered list. Context menu items add built-in
 * patterns, import patterns from a .pat file, or open Rhino's document hatch settings. The first
 * two skip names already present and group their additions into one undo step.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Params;
using Eto.Forms;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using OpenFileDialog = Eto.Forms.OpenFileDialog;
using DialogResult = Eto.Forms.DialogResult;

namespace IOComponents.Rhinoceros.Query
{
  public sealed class QueryHatchPatterns : QueryContent
  {
    public override Guid ComponentGuid => new Guid("{FF5D442A-44F2-4631-9295-DBB43EFECB7A}");
    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryHatches");

    public QueryHatchPatterns()
      : base(
        name: "Query Model Hatch Patterns",
        nickname: "Hatches",
        description: "Query a Rhino document for all available hatch patterns",
        ModuleOptions.ComponentsCategory,
        ModuleOptions.DraftingSubcategory)
    { }

    /// <summary>
    /// Parameter definitions are built once and shared by every instance. SolveInstance and the
    /// event handler read the name filter as input 0 and write patterns to output 0, so the array
    /// order must match those indexes.
    /// </summary>
    static QueryHatchPatterns()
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
        new ParamDefinition(new Param_ModelHatchPattern
        {
          Name = "Hatch Patterns",
          NickName = "P",
          Description = "The resultant list of available hatch patterns in the model.",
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

      // A false result from TryGetData ends the solve without setting any output.
      if (!TryGetData<string>(DA, inputs[i++].Param.Name, out var name))
        return;

      var param = Params.Input[0] as Param_MatchText;

      // The query below is lazy and is only enumerated inside SetDataList, so this scope is still
      // open while patterns are read and converted.
      using var scope = ModelManifest.SynchronizedScope(ExpireOnModelEvent);

      var hatches = doc.HatchPatterns
        .Where(x => !x.IsDeleted && PassFilter(x, name, param))
        .Select(x => (ModelHatchPattern)x);

      DA.SetDataList(0, hatches.TakeWhileIsNotEscapeKeyDown(this));
    }

    protected override void AddModelHandlers()
    {
      base.AddModelHandlers();
      RhinoDoc.HatchPatternTableEvent += HatchPatternTableEvent;
    }

    protected override void RemoveModelHandlers()
    {
      RhinoDoc.HatchPatternTableEvent -= HatchPatternTableEvent;
      base.RemoveModelHandlers();
    }

    /// <summary>
    /// Decides whether a hatch pattern table change should re-solve this component, dropping
    /// changes that cannot alter the filtered output.
    /// </summary>
    void HatchPatternTableEvent(object sender, HatchPatternTableEventArgs e)
    {
      // A component that has not solved yet has no output to refresh.
      if (Phase == GH_SolutionPhase.Blank)
        return;

      // Event kinds ordered after Modified in HatchPatternTableEventType are ignored.
      if (e.EventType > HatchPatternTableEventType.Modified)
        return;

      // Changes in other documents, or to a pattern that is a reference in either its old or its
      // new state, trigger no refresh.
      if (!IsRelevantDocument(e.Document) || (
          e.NewState?.IsReference == true ||
          e.OldState?.IsReference == true))
        return;

      var param = Params.Input[0] as Param_MatchText;
      var data = param.VolatileData;

      // With filter values, a change counts if any value matches the new state or the old one.
      // Renaming pattern A to B under filter A matches only the old state, yet A must leave the
      // list, so it still refreshes. One match is enough, hence the break.
      if (!data.IsEmpty)
      {
        foreach (GH_String goo in data.AllData(true))
        {
          if (PassFilter(e.NewState, goo.Value, param) ||
              (!(e.OldState is null) && PassFilter(e.OldState, goo.Value, param)))
          {
            DocumentModified(e.Document);
            break;
          }
        }
      }
      else
      {
        // With no filter, any relevant change can alter the full list.
        DocumentModified(e.Document);
      }
    }

    protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
    {
      base.AppendAdditionalComponentMenuItems(menu);
      Menu_AppendItem(menu, "Add Default Patterns", Menu_AddDefaultPatterns);
      Menu_AppendItem(menu, "Import Patterns…", Menu_ImportPatterns);
      Menu_AppendItem(menu, "Manage Document Patterns…", Menu_DocumentPatterns);
    }

    void Menu_AddDefaultPatterns(object sender, EventArgs e)
    {
      var doc = ActiveDocument;
      if (doc is null)
        return;

      var anames = new[]
      {
        ModelHatchPattern.Solid,
        ModelHatchPattern.Hatch1,
        ModelHatchPattern.Hatch2,
        ModelHatchPattern.Hatch3,
        ModelHatchPattern.Dash,
        ModelHatchPattern.Grid,
        ModelHatchPattern.Grid60,
        ModelHatchPattern.Plus,
        ModelHatchPattern.Squares
      };

      if (anames is null)
        return;

      // One undo record wraps the loop, so a single undo removes every pattern it added. Names
      // already in the table are not added again.
      using (var record = new RhinoDocUndoRecord(doc, "Add Default Patterns"))
      {
        foreach (var name in anames)
        {
          if (doc.HatchPatterns.FindName((string)name.Path) is null)
            doc.HatchPatterns.Add(name.ToHatchPattern());
        }
      }

      // The component re-solves at once only when it follows model events.
      if (ExpireOnModelEvent)
        ExpireSolution(true);
    }

    void Menu_ImportPatterns(object sender, EventArgs e)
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
      dialog.Filters.Add(new FileFilter("Hatch Pattern Files (*.pat)", ".pat"));

      if (dialog.ShowDialog(Instances.EtoDocumentEditor) != DialogResult.Ok)
        return;

      // The returned patterns are added only where no pattern with the same name exists, leaving
      // existing ones untouched.
      var names = HatchPattern.ReadFromFile(dialog.FileName, false);

      if (names is null)
        return;

      using (var record = new RhinoDocUndoRecord(doc, "Import Patterns"))
      {
        foreach (var name in names)
        {
          if (doc.HatchPatterns.FindName(name.Name) is null)
            doc.HatchPatterns.Add(name);
        }
      }

      if (ExpireOnModelEvent)
        ExpireSolution(true);
    }

    void Menu_DocumentPatterns(object sender, EventArgs e)
    {
      var doc = ActiveDocument;
      if (doc is null)
        return;

      // Opens the hatch section of Rhino's command-line document properties page for this
      // document, addressed by its runtime serial number, without echoing the script.
      RhinoApp.RunScript(doc.RuntimeSerialNumber, "!_-DocumentPropertiesPage _Hatch", false);
    }
  }
}
