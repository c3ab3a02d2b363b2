/*
 * Writes a list of hatch patterns to a pattern file through Rhino's HatchPattern.WriteToFile,
 * triggered by an Export input or, when that input is removed, by a button on the component.
 * SolveInstance reads the four inputs in declaration order, rejects paths that are not fully
 * qualified, decides whether to write, and then fills the three outputs. The path and patterns are
 * passed downstream only when the file was written now or already exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using GH_IO.Serialization;

namespace IOComponents.Rhinoceros.Drafting
{
  public class Component_ExportHatchPattern : ZuiComponent
  {
    public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

    public override Guid ComponentGuid => new Guid(@"{C20ABB6A-C8DA-48AE-9ED8-285BC09E00FF}");

    protected override System.Drawing.Bitmap Icon => Properties.Resources.ExportHatchPattern_24x24;

    public Component_ExportHatchPattern()
      : base(@"Export Hatch Pattern", @"E-Hatch",
          @"Export hatch patterns to a file.",
          ModuleOptions.ComponentsCategory,
          ModuleOptions.DraftingSubcategory)
    {
    }

    /// <summary>
    /// SolveInstance reads these by position with inputs[i++], so the order here must match the
    /// order and types of its TryGetData calls.
    /// </summary>
    static readonly ZuiComponent.ParamDefinition[] inputs = new ZuiComponent.ParamDefinition[]
    {
      new ZuiComponent.ParamDefinition(new Param_FilePath()
      {
        Name = @"File Path",
        NickName = "F",
        Description = @"Location to save the hatch pattern as a Rhino (*.pat) file.",
        FileFilter = @"Hatch Pattern Files (*.pat)|*.pat"
      }),
      new ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Drafting.Params.Param_ModelHatchPattern()
      {
        Name = @"Hatch Patterns", NickName = "Hp", Description = "Hatch pattern list to export", Access = GH_ParamAccess.list
      }),
      new ZuiComponent.ParamDefinition(new Param_Boolean()
      {
        Name = "Overwrite",
        NickName = "O",
        Description = @"Overwrite Existing File"
      }.SetDefaultValue(false), ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Param_Boolean()
      {
        Name = "Export",
        NickName = "E",
        Description = @"Export"
      }.SetDefaultValue(false), ZuiComponent.ParamRelevance.Secondary)
    };

    static readonly ZuiComponent.ParamDefinition[] outputs = new ZuiComponent.ParamDefinition[]
    {
      new ZuiComponent.ParamDefinition(new Param_FilePath()
      {
        Name = @"File Path",
        NickName = "F",
        Description = @"Hatch Pattern file path"
      }),
      new ZuiComponent.ParamDefinition(new Grasshopper.Rhinoceros.Drafting.Params.Param_ModelHatchPattern()
      {
        Name = "Hatch Patterns",
        NickName = "Hp",
        Description = @"List of exported hatch patterns",
        Access = GH_ParamAccess.list
      }),
      new ZuiComponent.ParamDefinition(new Param_Boolean()
      {
        Name = "Exported",
        NickName = "E",
        Description = @"Exported"
      }, ZuiComponent.ParamRelevance.Primary)
    };

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// The button is shown only while the Export input is absent, so it replaces that input rather
    /// than competing with it.
    /// </summary>
    class CustomAttributes : ExpireButtonAttributes
    {
      public CustomAttributes(ZuiComponent owner) : base(owner) {}
      protected override string DisplayText => "Export";
      protected override bool Visible => base.Owner.Params.IndexOfInputParam("Export") < 0;
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int i = 0;
      if (!TryGetData(DA, inputs[i++].Param.Name, out string filePath)) { return; }
      if (!TryGetDataList(DA, inputs[i++].Param.Name, out Grasshopper.Rhinoceros.Drafting.ModelHatchPattern[] patterns)) { return; }
      if (!TryGetData(DA, inputs[i++].Param.Name, out bool? overwrite)) { return; }
      if (!TryGetData(DA, inputs[i++].Param.Name, out bool? export)) { return; }

      if (!GH_FilePathUtils.IsFullyQualifiedPath(filePath))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' is not a valid file path.");
        return;
      }

      string exported = default;
      // A missing or empty Export input falls back to the button's Pressed state; the cast relies
      // on CreateAttributes having installed CustomAttributes.
      export = export ?? ((CustomAttributes)Attributes).Pressed;
      try
      {
        var fileInfo = new System.IO.FileInfo(filePath);
        if (export == true)
        {
          // An existing file with Overwrite unset or false only raises a warning; nothing is
          // written and exported stays default.
          if (!(overwrite ?? false) && fileInfo.Exists)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{filePath}' already exists");
          }
          else if (fileInfo.Exists && fileInfo.IsReadOnly)
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"File {filePath} is marked a read-only.");
          }
          else if (!Rhino.DocObjects.HatchPattern.WriteToFile(filePath, patterns.OfType<Grasshopper.Rhinoceros.Drafting.ModelHatchPattern>().Select(x => x.ToHatchPattern(default))))
          {
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' could not be saved.");
          }
          else
          {
            exported = filePath;
          }
        }
        else if (System.IO.File.Exists(filePath))
        {
          exported = filePath;
        }
        // The extension check runs only when a path will be reported, and a non-.pat file is still
        // written, with a warning.
        if (exported != default && !string.Equals(System.IO.Path.GetExtension(filePath), @".pat", StringComparison.OrdinalIgnoreCase))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{filePath}' has not a standard extension.");
        }
      }
      catch (Exception e)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, e.Message);
      }

      i = 0;
      TrySetData(DA, outputs[i++].Param.Name, () => exported);
      // Patterns are passed through only alongside a reported path, otherwise the output gets
      // null.
      TrySetDataList(DA, outputs[i++].Param.Name, () => exported == default ? default : patterns);
      // True only when this solve actually wrote the file, not when it merely found one.
      TrySetData(DA, outputs[i++].Param.Name, () => exported != default && export == true);
    }

    public override void CreateAttributes()
    {
      m_attributes = new CustomAttributes(this);
    }
  }
}
