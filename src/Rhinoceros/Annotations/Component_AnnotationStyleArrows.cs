/*
 * Builds annotation arrow settings by taking an optional incoming settings value and replacing any
 * of its fields for which an override input has data. SolveInstance reads the inputs in the order
 * of the inputs array, checks the fit-arrow integer against ArrowFit, and edits an attributes form
 * of the settings. It then turns that form back into model data and sends the merged settings,
 * plus each of its fields, to the outputs in the same order. With no settings input and no
 * override, nothing is output.
 */
using System;
using System.Drawing;
 
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;

using Rhino.DocObjects;
using static Rhino.DocObjects.DimensionStyle;

namespace IOComponents.Rhinoceros.Annotations
{
  public class Component_AnnotationStyleArrows
  : ZuiComponent
  {
    /// <summary>
    /// SolveInstance reads these by a running index, so the order here must match its sequence of
    /// TryGetData calls and their out types. The array is static and shared by every instance of
    /// the component.
    /// </summary>
    private static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings()
        {
          Name = "Arrow Settings",
          NickName = "Ar",
          Description = "Arrow Settings",
          Optional = true
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Arrow 1",
          NickName = "A1",
          Description = $"Arrow 1",
          Optional = true
        },

        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Arrow 2",
          NickName = "A2",
          Description = $"Arrow 2",
          Optional = true
        },

        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Arrow Size",
          NickName = "S",
          Description = "Arrow Size",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Integer()
        {
          Name = "Fit Arrow",
          NickName = "Fa",
          Description =
            $"Fit arrow: \r\n" +
            $"{(int)ArrowFit.Auto:D}) Auto - Display when space permits\r\n" +
            $"{(int)ArrowFit.ForceInside:D}) Force arrows inside extensions\r\n" +
            $"{(int)ArrowFit.ForceOutside:D}) Force arrows outside extensions",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Boolean()
        {
          Name = "Dimension Inline",
          NickName = "I",
          Description = $"Draw dimension line between extension lines if arrows are outside",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Leader Arrow",
          NickName = "La",
          Description = "Leader Arrow",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Leader Arrow Size",
          NickName = "Ls",
          Description = $"Leader Arrow Size",
          Optional = true
        },
        ParamRelevance.Primary
      )
    };
    /// <summary>
    /// The outputs mirror the inputs one to one and in the same order, which the TrySetData
    /// sequence in SolveInstance depends on.
    /// </summary>
    private static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrowSettings()
        {
          Name = "Arrow Settings",
          NickName = "Ar",
          Description = "Arrow Settings"
        },
        ParamRelevance.Binding
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Arrow 1",
          NickName = "A1",
          Description = $"Arrow 1"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Arrow 2",
          NickName = "A2",
          Description = $"Arrow 2"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Arrow Size",
          NickName = "S",
          Description = "Arrow Size"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Integer()
        {
          Name = "Fit Arrow",
          NickName = "Fa",
          Description =
            $"Fit arrow: \r\n" +
            $"{(int)ArrowFit.Auto:D}) Auto - Display when space permits\r\n" +
            $"{(int)ArrowFit.ForceInside:D}) Force arrows inside extensions\r\n" +
            $"{(int)ArrowFit.ForceOutside:D}) Force arrows outside extensions"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Boolean()
        {
          Name = "Dimension Inline",
          NickName = "I",
          Description = $"Draw dimension line between extension lines if arrows are outside"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Grasshopper.Rhinoceros.Annotations.Params.Param_AnnotationArrow()
        {
          Name = "Leader Arrow",
          NickName = "La",
          Description = "Leader Arrow"
        },
        ParamRelevance.Primary
      ),
      new ParamDefinition
      (
        new Param_Number()
        {
          Name = "Leader Arrow Size",
          NickName = "Ls",
          Description = $"Leader Arrow Size"
        },
        ParamRelevance.Primary
      )
    };

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    /// <summary>
    /// Grasshopper identifies the component type by this GUID when definitions are saved and
    /// loaded, so it must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{169fee80-074f-4b6a-9e60-cde26129d10b}");
    protected override Bitmap Icon => BitmapExtension.LoadSVG("ArrowAttribute");

    /// <summary>
    /// Registers the display name, nickname, description, the category from ModuleOptions and the
    /// "Annotations" subcategory.
    /// </summary>
    public Component_AnnotationStyleArrows()
    : base
    (
      name: "Annotation Arrow Settings",
      nickname: "AS-Arrows",
      description: $"Annotation Style Arrow Settings",
      ModuleOptions.ComponentsCategory, "Annotations"
    )
    { }


    /// <summary>
    /// Both properties hand the static arrays to the ZuiComponent base.
    /// </summary>
    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Each read below advances index by one, keeping it in step with the inputs array.
      int index = 0;

      // Only this read can end the solution early: if it fails, no output is set. The override
      // reads ignore their results, and the code below treats a null value as not supplied.
      if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationArrowSettings? arrowSettings)) return;
      TryGetData(DA, inputs[index++].Param.Name, out AnnotationArrow? arrow1);
      TryGetData(DA, inputs[index++].Param.Name, out AnnotationArrow? arrow2);
      TryGetData(DA, inputs[index++].Param.Name, out double? arrowSize);
      // The integer input is read as an ArrowFit?, so any integer can arrive here and is checked
      // below.
      TryGetData(DA, inputs[index++].Param.Name, out ArrowFit? fitArrow);
      TryGetData(DA, inputs[index++].Param.Name, out bool? dimensionInline);
      TryGetData(DA, inputs[index++].Param.Name, out AnnotationArrow? leaderArrow);
      TryGetData(DA, inputs[index++].Param.Name, out double? leaderArrowSize);

      // With no overrides the incoming settings pass through unchanged and the rebuild is skipped.
      if (AnyHasValue(arrow1, arrow2, arrowSize, fitArrow, dimensionInline, leaderArrow, leaderArrowSize))
      {
        // Enum.IsDefined rejects an integer with no matching ArrowFit member; this raises an error
        // and sets no outputs.
        if (fitArrow.HasValue && !Enum.IsDefined(typeof(ArrowFit), fitArrow))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{fitArrow}' is not a valid fit arrow value");
          return;
        }


        // If no settings came in, editing starts from a new Attributes object, so overrides alone
        // can build a complete settings value.
        var dimArrowSettings = arrowSettings?.ToAttributes() ?? new AnnotationArrowSettings.Attributes();

        // A null override leaves the field from the incoming settings as it was; only supplied
        // values replace fields.
        if (!(arrow1 is null)) dimArrowSettings.Arrow1 = arrow1;
        if (!(arrow2 is null)) dimArrowSettings.Arrow2 = arrow2;

        // Value-type overrides are tested with HasValue instead of a null check, but follow the
        // same rule.
        if (arrowSize.HasValue) dimArrowSettings.ArrowSize = arrowSize;
        if (fitArrow.HasValue) dimArrowSettings.FitArrow = fitArrow;
        if (dimensionInline.HasValue) dimArrowSettings.DimensionInline = dimensionInline;

        if (!(leaderArrow is null)) dimArrowSettings.LeaderArrow = leaderArrow;
        if (leaderArrowSize.HasValue) dimArrowSettings.LeaderArrowSize = leaderArrowSize;

        // The `as` cast gives null if ToModelData returns some other type, and then the null check
        // below sends nothing.
        arrowSettings = dimArrowSettings.ToModelData() as AnnotationArrowSettings;
      }

      // arrowSettings is null when no settings input came in and no override was given, or when
      // the cast above failed.
      if (!(arrowSettings is null))
      {
        // Restarts the index so the outputs are written in the same order as the outputs array.
        index = 0;
        // Each value is passed as a function of the final arrowSettings, so the field outputs show
        // the merged result rather than the raw inputs.
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.Arrow1);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.Arrow2);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.ArrowSize);
        // FitArrow is sent to the integer output; after a merge it holds either the checked input
        // or the incoming value.
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.FitArrow);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.DimensionInline);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.LeaderArrow);
        TrySetData(DA, outputs[index++].Param.Name, () => arrowSettings.LeaderArrowSize);
      }
    }
  }
}
