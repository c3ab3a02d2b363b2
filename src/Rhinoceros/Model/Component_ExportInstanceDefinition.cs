/*
 * Writes the objects of a model block definition into a new headless Rhino document and saves that
 * document to a file, using an exporter chosen from the path's extension. SolveInstance reads the
 * four inputs in array order, rejects paths that are not absolute or whose extension has no
 * exporter, and exports only when Export is true. When the Export input gives no value, the
 * pressed state of the canvas button supplied by CustomAttributes is used instead. Before export,
 * the headless document takes units, tolerances and annotation scaling from the active Rhino
 * document, receives the block's notes, user text and baked objects, and has its default style,
 * layer and views adjusted. The outputs carry the block and path only when a file was written or
 * already exists.
 */
namespace IOComponents.Rhinoceros.Model;

using System;
using System.IO;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.UI;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI.Gumball;

/// <summary>
/// Exports an Instance Definition as a file.
/// </summary>
public class Component_ExportInstanceDefinition : ZuiComponent
{
  #region properties
  public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.hidden;
  public override Guid ComponentGuid => new Guid("{72030d3d-12fc-4f1f-8565-c924781eef67}");
  protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("ExportInstanceDefinition");
  #endregion


  public Component_ExportInstanceDefinition() : base(name: "Export Model Block Definition", nickname: "E-Block", description: "Export a block definition as a file.", category: ModuleOptions.ComponentsCategory, subcategory: ModuleOptions.ModelSubcategory)
  { }


  #region io
  /// <summary>
  /// SolveInstance reads these by position through an incrementing index, so the array order must
  /// match the order of the reads there.
  /// </summary>
  private static readonly ParamDefinition[] inputs = new ParamDefinition[]
  {
    new ParamDefinition(new Param_ModelInstanceDefinition()
    {
      Name = "Block Definition",
      NickName = "Bd",
      Description = "Block Definition"
    }),
    new ParamDefinition(new Param_FilePath
    {
      Name = "File Path",
      NickName = "F",
      Description = "Location to save the block definition as a file.",
      FileFilter = IOComponents.Rhinoceros.FileIO.ModelExporter.FileFilters
    }),
    new ParamDefinition(new Param_Boolean { Name = "Overwrite", NickName = "O", Description = "Overwrite Existing File" }.SetDefaultValue(false), ParamRelevance.Primary),
    new ParamDefinition(new Param_Boolean { Name = "Export", NickName = "E", Description = "Export" }.SetDefaultValue(false), ParamRelevance.Secondary),
  };

  protected override ParamDefinition[] Inputs => inputs;

  /// <summary>
  /// Order matches the pre-incremented index used when setting outputs at the end of SolveInstance.
  /// </summary>
  private static readonly ParamDefinition[] outputs = new ParamDefinition[]
  {
    new ParamDefinition(new Param_ModelInstanceDefinition()
    {
      Name = "Block Definition",
      NickName = "Bd",
      Description = "Block Definition"
    }),
     new ParamDefinition(new Param_String () { Name = "File Path", NickName = "F", Description = "Exported file path" }, ParamRelevance.Primary),
    new ParamDefinition(new Param_Boolean() { Name = "Exported", NickName = "E", Description = "Exported" }, ParamRelevance.Primary),
  };

  protected override ParamDefinition[] Outputs => outputs;
  #endregion


  protected override void SolveInstance(IGH_DataAccess DA)
  {
    int index;
    // index starts at 0 and is pre-incremented on each call. A false return from any read ends the
    // solve without setting outputs.
    if (!TryGetData(DA, inputs[index = 0].Param.Name, out ModelInstanceDefinition block)) return;
    if (!TryGetData(DA, inputs[++index].Param.Name, out string filePath)) return;
    if (!TryGetData(DA, inputs[++index].Param.Name, out bool? overwrite)) return;
    if (!TryGetData(DA, inputs[++index].Param.Name, out bool? export)) return;

    if (!Grasshopper.Kernel.GH_FilePathUtils.IsFullyQualifiedPath(filePath))
    { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' is not a valid absolute file path."); return; }
    var extension = Path.GetExtension(filePath);
    // Path.GetExtension keeps the leading dot, so "C:\a\b.dwg" looks up ".dwg".
    if (!IOComponents.Rhinoceros.FileIO.ModelExporter.TryGetExporter(extension, out var exporter))
    { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{extension}' file extension is not a supported."); return; }

    // Exported file location
    string exported = null;

    // Export object to a file
    export = export ?? ((CustomAttributes)Attributes).Pressed;
    if (export is true)
    {
      var file = new FileInfo(filePath);
      // Without overwrite, an existing file only raises a warning. exported stays null, so all
      // three outputs come back empty or false even though the file is present.
      if (!(overwrite ?? false) && file.Exists)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{filePath}' already exists");
      }
      else if (file.Exists && file.IsReadOnly)
      {
        // Reached only when overwrite is true, or when the file does not exist yet.
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File {filePath} is marked a read-only.");
      }
      else
      {
        // The using declaration disposes the headless document at the end of this block, after the
        // exporter has run.
        using var doc = Rhino.RhinoDoc.CreateHeadless(null);

        var rhinoDoc = OnPingDocument()?.RhinoDocument;
        ModelUnitSystem.Copy(rhinoDoc, doc, Rhino.DocObjects.ActiveSpace.ModelSpace);
        ModelUnitSystem.Copy(rhinoDoc, doc, Rhino.DocObjects.ActiveSpace.PageSpace);
        // Tolerances and scaling are copied only when a Rhino document is available. Otherwise the
        // headless defaults stay.
        if (rhinoDoc is not null)
        {
          doc.ModelAbsoluteTolerance = rhinoDoc.ModelAbsoluteTolerance;
          doc.ModelRelativeTolerance = rhinoDoc.ModelRelativeTolerance;
          doc.ModelAngleToleranceRadians = rhinoDoc.ModelAngleToleranceRadians;
          doc.ModelDistanceDisplayPrecision = rhinoDoc.ModelDistanceDisplayPrecision;
          doc.PageAbsoluteTolerance = rhinoDoc.PageAbsoluteTolerance;
          doc.PageRelativeTolerance = rhinoDoc.PageRelativeTolerance;
          doc.PageAngleToleranceRadians = rhinoDoc.PageAngleToleranceRadians;
          doc.PageDistanceDisplayPrecision = rhinoDoc.PageDistanceDisplayPrecision;
          doc.ModelSpaceHatchScale = rhinoDoc.ModelSpaceHatchScale;
          doc.ModelSpaceHatchScalingEnabled = rhinoDoc.ModelSpaceHatchScalingEnabled;
          doc.ModelSpaceTextScale = rhinoDoc.ModelSpaceTextScale;
          doc.ModelSpaceAnnotationScalingEnabled = rhinoDoc.ModelSpaceAnnotationScalingEnabled;
          doc.LayoutSpaceAnnotationScalingEnabled = rhinoDoc.LayoutSpaceAnnotationScalingEnabled;
        }

        // Runs after the unit copy above, so the block's own units replace the ones taken from the
        // active document.
        if (block.Units != null)
          block.Units.Value.AdjustDocumentUnitSystem(doc, Rhino.DocObjects.ActiveSpace.ModelSpace, true);

        doc.Notes = block.Notes;
        doc.SetUserStrings(block.UserText);

        // A failed bake only adds a warning. The remaining objects are still baked and the export
        // still runs.
        foreach (IGH_BakeAwareData item in block.Objects)
        {
          if (!item.BakeGeometry(doc, null, out var id))
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Failed to push '{item}'.");
        }

        // Remove default dimension style when there are other dimension styles
        if (doc.DimStyles.Count > 1 && doc.DimStyles.CurrentIndex is 0)
        {
          // Picks the first live, non-reference style other than index 0 to become current, so
          // that index 0 can be deleted.
          var dimStyle = doc.DimStyles.FirstOrDefault(x => !x.IsDeleted && !x.IsReference && x.Index is not 0);
          if (dimStyle != null)
          {
            doc.DimStyles.SetCurrent(dimStyle.Index, true);
            // If deleting the default style fails, index 0 is made current again, so the document
            // keeps its original current style.
            if (!doc.DimStyles.Delete(0, true))
              doc.DimStyles.SetCurrent(0, true);
          }
        }

        // Remove default layer when there are other layers
        if (doc.Layers.Count > 1 && doc.Layers.CurrentLayerIndex is 0)
        {
          // Same approach as the dimension styles, with layers that are reference parents also
          // excluded.
          var layer = doc.Layers.FirstOrDefault(x => !x.IsDeleted && !x.IsReference && !x.IsReferenceParentLayer && x.Index is not 0);
          if (layer != null)
          {
            doc.Layers.SetCurrentLayerIndex(layer.Index, true);
            // If deleting layer 0 fails, it is restored as the current layer.
            if (!doc.Layers.Delete(0, true))
              doc.Layers.SetCurrentLayerIndex(0, true);
          }
        }

        // Zoom All
        // Top/Left/Front Views are having a parallel projection
        // The other views use the 'shaded' display mode by default
        if (!doc.Views.Any())
        {
          // The default layout is created only when the headless document has no views yet.
          doc.Views.DefaultViewLayout();

          // Computed once after baking and shared by every standard view's zoom.
          var objectBBox = doc.Objects.BoundingBoxVisible;

          // Update the top, left, front, and isometric views
          // Use 'Zoom All' in all views as the data returned by this method is for an unbounded viewport
          foreach (var tile in doc.Views.GetStandardRhinoViews())
          {
            tile.MainViewport.ZoomBoundingBox(objectBBox);
          }

          // Activate the 3D view (Perspective) if it exists, i.e. isometric tile
          var view = doc.Views.GetStandardRhinoViews().FirstOrDefault(x => x.MainViewport.IsPerspectiveProjection);

          // Without a perspective viewport, display modes and the active view keep their defaults.
          if (view != null)
          {
            view.MainViewport.DisplayMode = DisplayModeDescription.GetDisplayMode(DisplayModeDescription.ShadedId);
            doc.Views.ActiveView = view;
          }
        }

        // On failure exported stays null, so the outputs report nothing.
        if (!exporter.Export(doc, filePath))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' could not be saved.");
        }
        else
        {
          exported = filePath;
        }
      }
    }
    else if (File.Exists(filePath))
    { // File is already existing
      // When not exporting, an existing file is still reported as the path. The Exported output
      // stays false because export is not true.
      exported = filePath;
    }

    TrySetData(DA, outputs[index = 0].Param.Name, () => exported is not null ? block : default);
    TrySetData(DA, outputs[++index].Param.Name, () => exported);
    // True only when this solve wrote the file; a pre-existing file alone gives false.
    TrySetData(DA, outputs[++index].Param.Name, () => exported is not null && export is true);
  }

  public override void CreateAttributes()
  {
    // SolveInstance casts Attributes to CustomAttributes to read the button state, so the
    // attributes must stay this type.
    m_attributes = new CustomAttributes(this);
  }

  #region attributes
  private class CustomAttributes : ZuiComponent.ExpireButtonAttributes
  {
    public CustomAttributes(ZuiComponent owner) : base(owner)
    { }

    protected override string DisplayText => "Export";
    /// <summary>
    /// The button is shown only while no input parameter named "Export" is present.
    /// </summary>
    protected override bool Visible => Owner.Params.IndexOfInputParam("Export") < 0;
  }
  #endregion
}
