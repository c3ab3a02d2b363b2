/*
 * Builds or edits a Rhino typography font from a family name and optional weight, style, stretch,
 * underline and strikeout settings, then splits the resulting font back into those same properties
 * on the outputs. Each input left unset is taken from the incoming font. Any property still
 * missing falls back to regular weight, upright style, medium stretch and no decorations.
 * SolveInstance reads inputs and writes outputs by parameter name through the two static tables,
 * so their order must match the counters used there. VariableParameterMaintenance attaches named
 * values to the integer inputs so weights, styles and stretches can be picked by name.
 */
using System;
using System.Drawing;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;

using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Params;
using Rhino.DocObjects.Custom;
using Rhino;
using Font = Rhino.DocObjects.Font;

namespace IOComponents.Rhinoceros.Annotations
{
  public class Component_ModelFont : ZuiComponent
  {
    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

    /// <summary>
    /// Grasshopper identifies the component by this value in saved definitions, so it must stay
    /// unchanged.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{522FFA00-CF42-4E34-90B6-EB375D901C74}");

    protected override Bitmap Icon => BitmapExtension.LoadSVG("FontAttribute");


    public Component_ModelFont()
      : base("Model Font", "Font", "Typography Font", ModuleOptions.ComponentsCategory, "Annotations")
    { }

    /// <summary>
    /// Input table in the fixed order font, family, weight, style, stretch, underline, strikeout;
    /// SolveInstance walks it with an incrementing index, so reordering entries shifts every read.
    /// The integer descriptions list the same codes that VariableParameterMaintenance attaches as
    /// named values.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelFont() { Name = "Font", NickName = "F", Description = "Model font definition", Optional = true }
      , ParamRelevance.Binding),

      new ParamDefinition(new Param_String() { Name = "Font Family", NickName = "Ff", Description = "Font family name", Optional = true }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Weight", NickName = "W", Description = "Font weight: \r\n0) Unset\r\n1) Thin\r\n2) Ultralight\r\n3) Light\r\n4) Regular\r\n5) Medium\r\n6) Semibold\r\n7) Bold\r\n8) Ultrabold\r\n" +
                                                                                                    "9) Heavy", Optional = true }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Style", NickName = "S", Description = "Font style: \r\n0) Unset\r\n1) Upright (Default style)\r\n2) Italic\r\n3) Oblique", Optional = true }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Stretch", NickName = "St", Description = "Font stretch: \r\n0) Unset\r\n1) Ultracondensed\r\n2) Extracondensed\r\n3) Condensed\r\n4) Semicondensed\r\n" +
                                                                                                      "5) Medium (Default style)\r\n6) Semiexpanded\r\n7) Expanded\r\n8) Extraexpanded\r\n9) Ultraexpanded\r\n", Optional = true }
      , ParamRelevance.Secondary),

      new ParamDefinition(new Param_Boolean() { Name = "Underline", NickName = "U", Description = "Underline", Optional = true }
      , ParamRelevance.Secondary),

      new ParamDefinition(new Param_Boolean() { Name = "Strikeout", NickName = "X", Description = "Strikeout", Optional = true }
      , ParamRelevance.Secondary),
    };

    /// <summary>
    /// Output table mirroring the inputs; SolveInstance fills these in the same order from the
    /// built font, and all of them are given null when no font is built.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_ModelFont() { Name = "Font", NickName = "F", Description = "Model font definition" }
      , ParamRelevance.Binding),

      new ParamDefinition(new Param_String() { Name = "Font Family", NickName = "Ff", Description = "Font family name" }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Weight", NickName = "W", Description = "Font weight: \r\n0) Unset\r\n1) Thin\r\n2) Ultralight\r\n3) Light\r\n4) Regular\r\n5) Medium\r\n6) Semibold\r\n7) Bold\r\n8) Ultrabold\r\n" +
                                                                                                    "9) Heavy" }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Style", NickName = "S", Description = "Font style: \r\n0) Unset\r\n1) Upright (Default style)\r\n2) Italic\r\n3) Oblique" }
      , ParamRelevance.Primary),

      new ParamDefinition(new Param_Integer() { Name = "Font Stretch", NickName = "St", Description = "Font stretch: \r\n0) Unset\r\n1) Ultracondensed\r\n2) Extracondensed\r\n3) Condensed\r\n4) Semicondensed\r\n" +
                                                                                                      "5) Medium (Default style)\r\n6) Semiexpanded\r\n7) Expanded\r\n8) Extraexpanded\r\n9) Ultraexpanded\r\n" }
      , ParamRelevance.Secondary),

      new ParamDefinition(new Param_Boolean() { Name = "Underline", NickName = "U", Description = "Underline" }
      , ParamRelevance.Secondary),

      new ParamDefinition(new Param_Boolean() { Name = "Strikeout", NickName = "X", Description = "Strikeout" }
      , ParamRelevance.Secondary),
    };

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Rebuilds the named-value lists of the weight, style and stretch inputs, looking each one up
    /// by name so a parameter that is absent or not an integer parameter is simply skipped.
    /// </summary>
    public override void VariableParameterMaintenance()
    {
      base.VariableParameterMaintenance();

      int i = Params.IndexOfInputParam("Font Weight");
      if (i >= 0)
        if (Params.Input[i] is Param_Integer param)
        {
          // Clearing first keeps repeated maintenance calls from stacking duplicate entries.
          param.ClearNamedValues();
          param.AddNamedValue("Unset", 0);
          param.AddNamedValue("Thin", 1);
          param.AddNamedValue("Ultralight", 2);
          param.AddNamedValue("Light", 3);
          param.AddNamedValue("Regular", 4);
          param.AddNamedValue("Medium", 5);
          param.AddNamedValue("Semibold", 6);
          param.AddNamedValue("Bold", 7);
          param.AddNamedValue("Ultrabold", 8);
          param.AddNamedValue("Heavy", 9);
        }

      i = Params.IndexOfInputParam("Font Style");
      if (i >= 0)
        if (Params.Input[i] is Param_Integer param)
        {
          param.ClearNamedValues();
          param.AddNamedValue("Unset", 0);
          param.AddNamedValue("Upright", 1);
          param.AddNamedValue("Italic", 2);
          param.AddNamedValue("Oblique", 3);
        }

      i = Params.IndexOfInputParam("Font Stretch");
      if (i >= 0)
        if (Params.Input[i] is Param_Integer param)
        {
          param.ClearNamedValues();
          param.AddNamedValue("Unset", 0);
          param.AddNamedValue("Ultracondensed", 1);
          param.AddNamedValue("Extracondensed", 2);
          param.AddNamedValue("Condensed", 3);
          param.AddNamedValue("Semicondensed", 4);
          param.AddNamedValue("Medium", 5);
          param.AddNamedValue("Semiexpanded", 6);
          param.AddNamedValue("Expanded", 7);
          param.AddNamedValue("Extraexpanded", 8);
          param.AddNamedValue("Ultraexpanded", 9);
        }
    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // i steps through the inputs table, so each read below depends on that table's order.
      int i = 0;
      // Only the font and family reads can end the solve early, leaving nothing output; the
      // results of the remaining reads are ignored, and a null value there means the property was
      // not supplied.
      if (!TryGetData(DA, inputs[i++].Param.Name, out ModelFont font)) return;
      if (!TryGetData(DA, inputs[i++].Param.Name, out string familyName)) return;
      TryGetData(DA, inputs[i++].Param.Name, out Font.FontWeight? weight);
      TryGetData(DA, inputs[i++].Param.Name, out Font.FontStyle? style);
      TryGetData(DA, inputs[i++].Param.Name, out Font.FontStretch? stretch);
      TryGetData(DA, inputs[i++].Param.Name, out bool? underlined);
      TryGetData(DA, inputs[i++].Param.Name, out bool? strikeout);

      // Explicit inputs win and each null one is filled from the incoming font, so wiring a font
      // plus a weight of 7 yields that same font made bold.
      familyName ??= font?.FamilyName;

      weight ??= font?.Value?.Weight;
      style ??= font?.Value?.Style;
      stretch ??= font?.Value?.Stretch;
      underlined ??= font?.Value?.Underlined;
      strikeout ??= font?.Value?.Strikeout;

      // Casting to object makes this a reference comparison, which can be equal only when font and
      // familyName are both null; a font is therefore built whenever either a font or a family
      // name is available.
      bool changeRequired = (object)font != familyName;
      // A blank family, whether typed or taken from the incoming font, cannot build a font and
      // stops the solve with an error.
      if (changeRequired && string.IsNullOrWhiteSpace(familyName))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{familyName}' is not a valid Family Name.");
        return;
      }

      // An uninstalled family is only a warning; the font is still built from that name.
      if (familyName != null && !ModelFont.IsFamilyNameInstalled(familyName))
        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"There is no font installed under Family Name '{familyName}'.");

      // This and the two checks below stop the solve with an error, before any output is set, for
      // any integer the matching enumeration does not define.
      if (weight.HasValue && !Enum.IsDefined(typeof(Font.FontWeight), weight))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{weight}' is not a valid font weight value.");
        return;
      }

      if (style.HasValue && !Enum.IsDefined(typeof(Font.FontStyle), style))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{style}' is not a valid font style value.");
        return;
      }

      if (stretch.HasValue && !Enum.IsDefined(typeof(Font.FontStretch), stretch))
      {
        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{stretch}' is not a valid font stretch value.");
        return;
      }

      // The actual output index may differ from the input index, and doesn't necessarily match the actual output param.
      int o = 0;

      // When a font is built, each property still unset takes a default: Regular weight, Upright
      // style, Medium stretch, no underline and no strikeout. The Font is converted to ModelFont
      // by cast; when neither a font nor a family was given the result is null.
      ModelFont newFont = (ModelFont)(changeRequired
       ? new Font(familyName, weight ?? Font.FontWeight.Regular, style ?? Font.FontStyle.Upright, stretch ?? Font.FontStretch.Medium, underlined ?? false, strikeout ?? false)
       : null);

      if (newFont != null)
      {
        // The built font may not match every request, as the remark text says an approximation is
        // used. Only properties that were supplied are compared against the built font; the
        // non-short-circuit & evaluates every term, and any single mismatch adds a remark rather
        // than an error, so the approximated font is still output.
        if (((weight == null || weight == newFont.Value.Weight) &
          (style == null || style == newFont.Value.Style) &
          (stretch == null || stretch == newFont.Value.Stretch) &
          (underlined == null || underlined == newFont.Value.Underlined) &
          (strikeout == null || strikeout == newFont.Value.Strikeout)) == false)
          AddRuntimeMessage(GH_RuntimeMessageLevel.Remark, $"There is no '{familyName}' font that fulfills all the parameters." +
            $"{Environment.NewLine}An aproximated font will be used.");
      }

      // Each output is written by name through a lambda, with o following the outputs table order,
      // so reordering either the table or these calls breaks the mapping. When no font was built,
      // every output receives null.
      TrySetData(DA, outputs[o++].Param.Name, () => newFont);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.FamilyName);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.Weight);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.Style);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.Stretch);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.Underlined);
      TrySetData(DA, outputs[o++].Param.Name, () => newFont?.Value.Strikeout);
    }
  }
}
