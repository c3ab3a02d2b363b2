/*
 * Loads hatch patterns from a .pat file and outputs them as a list of model hatch patterns. When
 * no path arrives, it reads hatchpatterns.txt from the support folder instead.
 * VariableParameterMaintenance shows that default file name as the component message whenever the
 * File Path input is removed. SolveInstance falls back to the same file when the path is null.
 * AddedToDocument renames parameters found under the names 'Hatch Pattern File' and 'Hatch
 * Pattern' so that the name-based lookups in the other methods resolve.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Rhino.DocObjects;
using System;
using System.IO;
using System.Linq;

namespace IOComponents.Rhinoceros.Drafting
{
  /// <summary>
  /// 'HatchPattern' of type: Hatch
  /// </summary>
  public class Component_ImportHatchPattern : ZuiComponent
  {
    /// <summary>
    /// Removing this input makes VariableParameterMaintenance show the default file name, and
    /// SolveInstance uses that default file when the path is null.
    /// </summary>
    static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition(new Param_FilePath
      {
        Name ="File Path",
        NickName = "F",
        Description = "The path to a hatch pattern file (*.pat)" + Environment.NewLine + "Remove this input to load default \"hatchpatterns.txt\" file",
        FileFilter = "Hatch Pattern Files (*.pat)|*.pat"
      }, ParamRelevance.Primary),
    };
    static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition(new Param_ModelHatchPattern
      {
        Name = "Hatch Patterns",
        NickName = "P",
        Description = "The Rhino model hatch pattern.",
        Access = GH_ParamAccess.list,
      }, ParamRelevance.Binding),
    };

    public override GH_Exposure Exposure =>
      GH_Exposure.tertiary | GH_Exposure.obscure;

    public override Guid ComponentGuid =>
      new Guid("{E8220404-E41F-4845-B733-DB281B49E73B}");

    protected override System.Drawing.Bitmap Icon =>
      Properties.Resources.ImportHatchPattern_24x24;

    public Component_ImportHatchPattern() : base("Import Hatch Pattern", "I-Hatch", "Import Hatch Pattern", ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory)
    {

    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    public override void AddedToDocument(GH_Document document)
    {
      // Parameters still named 'Hatch Pattern File' or 'Hatch Pattern' take the names from the
      // definitions, since SolveInstance and VariableParameterMaintenance find parameters by those
      // names.
      if (Input<IGH_Param>(Params, "Hatch Pattern File") is IGH_Param placeholderInput)
      {
        placeholderInput.Name = "File Path";
      }
      if (Output<IGH_Param>(Params, "Hatch Pattern") is IGH_Param placeholderOutput)
      {
        placeholderOutput.Name = "Hatch Patterns";
      }
      base.AddedToDocument(document);
    }

    /// <summary>
    /// The Support folder under the roaming localization folder, where the default patterns file is
    /// read from.
    /// </summary>
    static string SupportFolder =>
      Path.Combine(ModuleOptions.RoamingSupportLocalizationFolder, "Support");

    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();

      // A negative index means the File Path input has been removed, so the message announces the
      // default file. Otherwise the message is cleared.
      int inputIndex = Params.IndexOfInputParam(inputs[0].Param.Name);
      if (inputIndex < 0)
      {
        Message = "hatchpatterns.txt";
        return;
      }
      else
      {
        Message = string.Empty;
      }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int index = 0;
      if (!TryGetData(DA, inputs[index++].Param.Name, out string filePath)) return;

      // A null path falls back to hatchpatterns.txt in SupportFolder, and a Blank-level message
      // reports the full path used. A non-null path must be fully qualified, so a relative path
      // such as 'patterns.pat' stops with an error before any file access.
      if (filePath is null)
      {
        filePath = Path.Combine(SupportFolder, "hatchpatterns.txt");
        AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, $"Using '{filePath}'");
      }
      else if (!GH_FilePathUtils.IsFullyQualifiedPath(filePath))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' is not a valid file path.");
        return;
      }

      // Both the default path and a user path are checked here, so a missing default file also
      // ends in an error.
      if (!File.Exists(filePath))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' file is missing.");
        return;
      }

      // The type pattern rejects a null result as well as any other return value, and reports the
      // file as not a valid patterns file.
      if (HatchPattern.ReadFromFile(filePath, true) is not HatchPattern[] patterns)
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{filePath}' is not a valid patterns file.");
        return;
      }

      index = 0;
      // Each read HatchPattern becomes a ModelHatchPattern through the explicit cast inside the
      // deferred selector.
      TrySetDataList(DA, outputs[index++].Param.Name, () => patterns.Select(x => (ModelHatchPattern) x));
    }
  }
}
