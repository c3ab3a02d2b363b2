/*
 * Creates, edits or deconstructs a model hatch pattern. When the name, description or lines inputs
 * carry values, they override the attributes of the incoming pattern, or of freshly constructed
 * attributes, and a new pattern is built from the result. Otherwise the incoming pattern passes
 * straight through. The pattern output is filled only when there is an incoming pattern or a name,
 * while name, description and lines are reported from whatever pattern results.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Rhino.DocObjects;
using System;

namespace IOComponents.Rhinoceros.Drafting
{
  /// <summary>
  /// 'HatchPattern' of type: ModelContent
  /// </summary>
  public class Component_ModelHatchPattern : ZuiComponent
  {
    /// <summary>
    /// All inputs are optional. The Hatch Pattern input supplies the starting values and each other
    /// input overrides a single field.
    /// </summary>
    static readonly ParamDefinition[] inputs =
    {
      new ParamDefinition(new Param_ModelHatchPattern
      {
        Name = "Hatch Pattern",
        NickName = "P",
        Description = "The Rhino model hatch pattern.",
        Optional = true,
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String
      {
        Name = "Name",
        NickName = "N",
        Description = "The name of the hatch pattern",
        Optional = true,
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_String
      {
        Name = "Description",
        NickName = "D",
        Description = "The description of the hatch pattern",
        Optional = true,
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelHatchLine
      {
        Name = "Hatch Lines",
        NickName = "L",
        Description = "A list of hatch lines which define the pattern.",
        Optional = true,
        Access = GH_ParamAccess.list,
      }, ParamRelevance.Primary),
    };
    static readonly ParamDefinition[] outputs =
    {
      new ParamDefinition(new Param_ModelHatchPattern
      {
        Name = "Hatch Pattern",
        NickName = "P",
        Description = "The Rhino model hatch pattern.",
      }, ParamRelevance.Binding),
      new ParamDefinition(new Param_String
      {
        Name = "Name",
        NickName = "N",
        Description = "The name of the hatch pattern",
      }, ParamRelevance.Primary),
      new ParamDefinition(new Param_String
      {
        Name = "Description",
        NickName = "D",
        Description = "The description of the hatch pattern",
      }, ParamRelevance.Secondary),
      new ParamDefinition(new Param_ModelHatchLine
      {
        Name = "Hatch Lines",
        NickName = "L",
        Description = "A list of hatch lines which define the pattern.",
        Access = GH_ParamAccess.list,
      }, ParamRelevance.Primary),
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    public override Guid ComponentGuid =>
      new Guid("{67b2a54a-e2f9-4911-a0cc-eae7e7e06f65}");

    protected override System.Drawing.Bitmap Icon =>
      BitmapExtension.LoadSVG("HatchPatternAttribute");

    public Component_ModelHatchPattern() : base("Model Hatch Pattern", "Hatch Pattern", "Model Hatch Pattern", ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory)
    {

    }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int index = 0;
      // A failed read of either the Hatch Pattern or the Name input ends the solve. Description
      // and Hatch Lines may stay null.
      if (!TryGetData(DA, inputs[index++].Param.Name, out ModelHatchPattern element)) return;
      if (!TryGetData(DA, inputs[index++].Param.Name, out string name)) return;
      TryGetData(DA, inputs[index++].Param.Name, out string description);
      TryGetDataList(DA, inputs[index++].Param.Name, out ModelHatchLine[] lines);

      // A result counts as valid only when it starts from an existing pattern or receives a name.
      // Without either, the built pattern is not sent to the Hatch Pattern output.
      bool valid = element is not null || name is not null;

      if (AnyHasValue(name, description, lines))
      {
        if (!valid)
        {
          // This is only a warning: the pattern is still built, so its description and lines reach
          // their outputs while the Hatch Pattern output stays unset.
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Assign a 'Name' to create a new hatch pattern,\r\nor use the 'Hatch Pattern' input to modify an existing one.");
        }

        // The name is checked against the model component naming rules before any attributes are
        // touched, so an invalid name sets no output in this solve.
        if (name is not null && !ModelComponent.IsValidComponentName(name))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid hatch pattern name.");
          return;
        }

        // Editing works on the incoming pattern's attributes, so fields not overridden below keep
        // their values. Without an incoming pattern, freshly constructed attributes are used.
        var attributes = element?.ToAttributes() ?? new ModelHatchPattern.Attributes();

        if (name is not null)
        {
          attributes.Name = (ModelContentName) name;
        }

        if (description is not null)
        {
          attributes.Notes = description;
        }

        if (lines is not null)
        {
          // A supplied lines list replaces the existing lines as a whole.
          attributes.Lines = lines;
        }

        // The edited attributes become new model data. The as-cast yields null if that data is not
        // a ModelHatchPattern, and the outputs below then receive null.
        element = (attributes.ToModelData() as ModelHatchPattern);
      }

      index = 0;
      // When valid is false, the pattern output gets the default value, but name, description and
      // lines are still read from element, so an unnamed edit still shows its description and
      // lines.
      TrySetData(DA, outputs[index++].Param.Name, ()=> valid ? element : default);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.Name);
      TrySetData(DA, outputs[index++].Param.Name, () => element?.Notes);
      TrySetDataList(DA, outputs[index++].Param.Name, () => element?.Lines);
    }
  }
}
