/*
 * Creates, edits or takes apart a block definition in Grasshopper. An optional existing definition
 * supplies the starting attributes, and each supplied object list, unit system, name, notes, URL
 * or URL description replaces the matching field before the definition is rebuilt. Inputs are read
 * and outputs written by position through running indexes over the two static tables. A new
 * definition needs a name, and any name is checked against Rhino's component-name rule before
 * anything is built.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;

using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Model.Params;

using Grasshopper.Rhinoceros.Model;

namespace IOComponents.Rhinoceros.Model
{
  public class Component_ModelInstanceDefinition : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these by position through inIndex, so each entry's place in the array
    /// must match the order of the reads.
    /// </summary>
    static readonly ZuiComponent.ParamDefinition[] inputs = new ZuiComponent.ParamDefinition[]
    {
      new ZuiComponent.ParamDefinition(new Param_ModelInstanceDefinition()
      {
        Name = "Block Definition",
        NickName = "Bd",
        Description = "Model Block Definition",
        Optional = true
      }, ZuiComponent.ParamRelevance.Binding),
      new ZuiComponent.ParamDefinition(new Param_ModelObject()
      {
        Name = "Objects",
        NickName = "O",
        Description = "Model objects used to define the block.",
        Access = GH_ParamAccess.list,
        Optional = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Param_ModelUnitSystem()
      {
        Name = "Units",
        NickName = "U",
        Description = "Units used to define the block.",
        Optional = true
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "Name",
        NickName = "N",
        Description = "The name of the block definition.",
        Optional = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "Notes",
        NickName = "Nt",
        Description = "The description of the block definition.",
        Optional = true
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "URL",
        NickName = "U",
        Description = "The URL or hyperlink of the definition.",
        Optional = true
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "URL Description",
        NickName = "Ud",
        Description = "The description of the URL or hyperlink of the definition.",
        Optional = true
      }, ZuiComponent.ParamRelevance.Secondary)
    };

    /// <summary>
    /// Written in this order through outIndex; Objects is a list output, and its Hidden flag
    /// applies to its preview.
    /// </summary>
    static readonly ZuiComponent.ParamDefinition[] outputs = new ZuiComponent.ParamDefinition[]
    {
      new ZuiComponent.ParamDefinition(new Param_ModelInstanceDefinition()
      {
        Name = "Block Definition",
        NickName = "Bd",
        Description = "Model Block Definition"
      }, ZuiComponent.ParamRelevance.Binding),
      new ZuiComponent.ParamDefinition(new Param_ModelObject()
      {
        Name = "Objects",
        NickName = "O",
        Description = "Model objects used to define the block.",
        Access = GH_ParamAccess.list,
        Hidden = true
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Param_ModelUnitSystem()
      {
        Name = "Units",
        NickName = "U",
        Description = "Units used to define the block."
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "Name",
        NickName = "N",
        Description = "The name of the block definition."
      }, ZuiComponent.ParamRelevance.Primary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "Notes",
        NickName = "Nt",
        Description = "The description of the block definition."
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "URL",
        NickName = "U",
        Description = "The URL or hyperlink of the definition."
      }, ZuiComponent.ParamRelevance.Secondary),
      new ZuiComponent.ParamDefinition(new Param_String()
      {
        Name = "URL Description",
        NickName = "Ud",
        Description = "The description of the URL or hyperlink of the definition."
      }, ZuiComponent.ParamRelevance.Secondary)
    };

    public override GH_Exposure Exposure => GH_Exposure.tertiary;

    public override Guid ComponentGuid => new Guid(0xeacece94, 0xa2fa, 0x4c51, 0x94, 0x61, 0x2b, 0xaa, 0x58, 0x2b, 0xc4, 0x03);

    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("InstanceDefinition");

    public Component_ModelInstanceDefinition() : base
    (
      "Model Block Definition",
      "Block Definition",
      "Block Definition",
      ModuleOptions.ComponentsCategory,
      ModuleOptions.ModelSubcategory
    )
    { }

    protected override ZuiComponent.ParamDefinition[] Inputs => inputs;

    protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Reads the inputs, validates the name, merges the supplied fields into a copy of the
    /// definition's attributes and writes the result and its fields to the outputs.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      int inIndex = 0;
      // A failed read of any of the first four inputs ends the solve with no output; the notes and
      // URL reads ignore failure and are tested for null later.
      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out ModelInstanceDefinition? valueIn)) return;
      if (!TryGetDataList(DA, inputs[inIndex++].Param.Name, out ModelObject[]? objectIn)) return;
      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out ModelUnitSystem? unitsIn)) return;
      if (!TryGetData(DA, inputs[inIndex++].Param.Name, out string? nameIn)) return;
      TryGetData(DA, inputs[inIndex++].Param.Name, out string? notesIn);
      TryGetData(DA, inputs[inIndex++].Param.Name, out string? urlIn);
      TryGetData(DA, inputs[inIndex++].Param.Name, out string? urlDescriptionIn);

      // The two arguments have different types, so ReferenceEquals is true only when both are
      // null; valid is therefore false only when neither an existing definition nor a name was
      // given.
      bool valid = !ReferenceEquals(valueIn, nameIn);

      // The merge runs only when something besides the definition itself was supplied; a lone
      // Block Definition input goes straight to the outputs unchanged.
      if (AnyHasValue(objectIn, unitsIn, nameIn, notesIn, urlIn, urlDescriptionIn))
      {
        // The error is reported but the solve goes on, so the field outputs still come from the
        // attributes built below while the definition output is set to null.
        if (!valid)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Assign a 'Name' to create a new block definition,\r\nor use the 'Block Definition' input to modify an existing one.");
        }

        // A name failing IsValidComponentName stops the solve with a warning and leaves every
        // output unset.
        if (nameIn != null && !Rhino.DocObjects.ModelComponent.IsValidComponentName(nameIn))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "'" + nameIn + "' is not a valid block definition name.");
          return;
        }

        // The null-conditional makes this true only for a supplied but empty list: a null list
        // keeps the existing objects, while an empty one replaces them and gives an empty block.
        if (objectIn?.Length == 0)
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, "Input parameter 'Objects' collected no data, resulting block definition will be empty.");
        }

        // Copying the existing attributes, or starting from fresh ones, means each input left null
        // keeps the field it already had.
        var valueAttributes = valueIn?.ToAttributes() ?? new ModelInstanceDefinition.Attributes();

        if (nameIn != null)
        {
          valueAttributes.Name = (ModelContentName)nameIn;
        }

        if (notesIn != null)
        {
          valueAttributes.Notes = notesIn;
        }

        if (urlIn != null)
        {
          valueAttributes.Url = urlIn;
        }

        if (urlDescriptionIn != null)
        {
          valueAttributes.UrlDescription = urlDescriptionIn;
        }

        if (objectIn != null)
        {
          valueAttributes.Objects = objectIn;
        }

        // ReferenceEquals tests for null without going through any == operator the type may
        // define; the explicit cast yields the value kind the attributes store.
        if (!ReferenceEquals(unitsIn, null))
        {
          valueAttributes.Units = (ModelUnitSystem.Value)unitsIn;
        }

        valueIn = valueAttributes.ToModelData() as ModelInstanceDefinition;
      }

      // Output Definition
      int outIndex = 0;
      // The definition itself is withheld when valid is false, while the remaining outputs read
      // valueIn through null-conditionals, so a null definition gives null fields and an empty
      // object list.
      TrySetData<ModelInstanceDefinition?>(DA, outputs[outIndex++].Param.Name, () => valid ? valueIn : null);
      TrySetDataList<ModelObject>(DA, outputs[outIndex++].Param.Name, () => valueIn?.Objects);
      TrySetData<ModelUnitSystem.Value?>(DA, outputs[outIndex++].Param.Name, () => valueIn?.Units);
      TrySetData<ModelContentName?>(DA, outputs[outIndex++].Param.Name, () => valueIn?.Name);
      TrySetData<string?>(DA, outputs[outIndex++].Param.Name, () => valueIn?.Notes);
      TrySetData<string?>(DA, outputs[outIndex++].Param.Name, () => valueIn?.Url);
      TrySetData<string?>(DA, outputs[outIndex++].Param.Name, () => valueIn?.UrlDescription);
    }
  }
}
