/*
 * Builds or edits an annotation dimension settings value: it reads an incoming settings object,
 * lets any of seventeen optional inputs override single dimension properties, and outputs the
 * resulting settings together with each property broken out. The static input and output tables
 * are parallel lists, and SolveInstance depends on their order, reading inputs by fixed index and
 * writing outputs by a running index. Overrides are applied only after every enumeration input has
 * passed validation. The settings are converted to mutable attributes, changed, and then turned
 * back into model data.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.DocObjects;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Annotations
{
  /// <summary>
  /// Grasshopper component whose parameters come from the static definition tables below, reached
  /// through the Inputs and Outputs overrides.
  /// </summary>
  public class Component_AnnotationStyleDimensions : ZuiComponent
  {
    #region fields
    /// <summary>
    /// Input order is significant because SolveInstance reads each value as inputs[n].Param.Name,
    /// so inserting or moving an entry changes which property a value is applied to. Enumeration
    /// descriptions are built from the enum members cast to int, so the numbers shown to users
    /// always follow the enum's actual values. Every input is optional, and only the settings input
    /// is marked with Binding relevance.
    /// </summary>
    static readonly ParamDefinition[] inputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_AnnotationDimensionSettings () { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings", Optional = true }, ParamRelevance.Binding ),
      new ParamDefinition(new Param_Boolean () { Name = "View Oriented", NickName = "Vo", Description = "Text orientated to view", Optional = true }),
      new ParamDefinition(new Param_Integer () { Name = "Text Location", NickName = "Tl", Description = "Text location: " +
        $"\r\n{(int)DimensionStyle.TextLocation.AboveDimLine}) Text is above dimension line" +
        $"\r\n{(int)DimensionStyle.TextLocation.InDimLine}) Text is centered in dimension line\r\n", Optional = true } ),
      new ParamDefinition (new Param_Integer () { Name = "Text Rotation", NickName = "Tr", Description = "Text rotation: " +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Horizontal}) Text is horizontal in the annotation object's plane" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Aligned}) Text is aligned with last leader direction or dimension line" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Rotated}) Text is rotated using an explicit angle", Optional = true }),
      new ParamDefinition (new Param_Boolean () { Name = "Radial View Oriented", NickName = "Ro", Description = "Radial text orientation horizontal to view", Optional = true }),
      new ParamDefinition (new Param_Integer () { Name = "Radial Text Location", NickName = "Rl", Description = "Radial text location: " +
        $"\r\n{(int)DimensionStyle.TextLocation.AboveDimLine}) Text is above dimension line" +
        $"\r\n{(int)DimensionStyle.TextLocation.InDimLine}) Text is centered in dimension line\r\n", Optional = true }),
      new ParamDefinition (new Param_Integer () { Name = "Radial Text Rotation", NickName = "Rr", Description = "Radial text rotation: " +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Horizontal}) Text is horizontal in the annotation object's plane" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Aligned}) Text is aligned with last leader direction or dimension line" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Rotated}) Text is rotated using an explicit angle", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Dimension Line Extension", NickName = "De", Description = "Dimension line extension", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Extension Line Extension", NickName = "Ee", Description = "Extension line extension", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Extension Line Offset", NickName = "Eo", Description = "Extension line offset", Optional = true }),
      new ParamDefinition (new Param_Boolean () { Name = "Fixed Extension", NickName = "Fe", Description = "Enable fixed length extension", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Fixed Extension Length", NickName = "Fl", Description = "Fixed extension length", Optional = true }),
      new ParamDefinition (new Param_Boolean () { Name = "Suppress Extension 1", NickName = "S1", Description = "Suppress extension 1", Optional = true }),
      new ParamDefinition (new Param_Boolean () { Name = "Suppress Extension 2", NickName = "S2", Description = "Suppress extension 2", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Baseline Spacing", NickName = "Bs", Description = "Baseline spacing", Optional = true }),
      new ParamDefinition (new Param_Number () { Name = "Centermark Size", NickName = "Cs", Description = "Centermark size", Optional = true }),
      new ParamDefinition (new Param_Integer () { Name = "Centermark Type", NickName = "Ct", Description = "Centermark type: " +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.None}) No centermark display" +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.Mark}) Mark only" +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.MarkAndLines}) Mark and lines to radius", Optional = true }),
      new ParamDefinition (new Param_String () { Name = "Decimal Separator", NickName = "S", Description = "Decimal separator", Optional = true })
    };

    /// <summary>
    /// Mirrors the inputs in the same order, minus the Optional flags. SolveInstance fills these
    /// with an incrementing index, so this order must match the sequence of TrySetData calls.
    /// </summary>
    static readonly ParamDefinition[] outputs = new ParamDefinition[]
    {
      new ParamDefinition(new Param_AnnotationDimensionSettings () { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings" }, ParamRelevance.Binding ),
      new ParamDefinition(new Param_Boolean () { Name = "View Oriented", NickName = "Vo", Description = "Text orientated to view" }),
      new ParamDefinition(new Param_Integer () { Name = "Text Location", NickName = "Tl", Description = "Text location: " +
        $"\r\n{(int)DimensionStyle.TextLocation.AboveDimLine}) Text is above dimension line" +
        $"\r\n{(int)DimensionStyle.TextLocation.InDimLine}) Text is centered in dimension line\r\n" }),
      new ParamDefinition (new Param_Integer () { Name = "Text Rotation", NickName = "Tr", Description = "Text rotation: " +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Horizontal}) Text is horizontal in the annotation object's plane" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Aligned}) Text is aligned with last leader direction or dimension line" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Rotated}) Text is rotated using an explicit angle"}),
      new ParamDefinition (new Param_Boolean () { Name = "Radial View Oriented", NickName = "Ro", Description = "Radial text orientation horizontal to view" }),
      new ParamDefinition (new Param_Integer () { Name = "Radial Text Location", NickName = "Rl", Description = "Radial text location: " +
        $"\r\n{(int)DimensionStyle.TextLocation.AboveDimLine}) Text is above dimension line" +
        $"\r\n{(int)DimensionStyle.TextLocation.InDimLine}) Text is centered in dimension line\r\n" }),
      new ParamDefinition (new Param_Integer () { Name = "Radial Text Rotation", NickName = "Rr", Description = "Radial text rotation: " +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Horizontal}) Text is horizontal in the annotation object's plane" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Aligned}) Text is aligned with last leader direction or dimension line" +
        $"\r\n{(int)DimensionStyle.LeaderContentAngleStyle.Rotated}) Text is rotated using an explicit angle" }),
      new ParamDefinition (new Param_Number () { Name = "Dimension Line Extension", NickName = "De", Description = "Dimension line extension" }),
      new ParamDefinition (new Param_Number () { Name = "Extension Line Extension", NickName = "Ee", Description = "Extension line extension" }),
      new ParamDefinition (new Param_Number () { Name = "Extension Line Offset", NickName = "Eo", Description = "Extension line offset" }),
      new ParamDefinition (new Param_Boolean () { Name = "Fixed Extension", NickName = "Fe", Description = "Enable fixed length extension" }),
      new ParamDefinition (new Param_Number () { Name = "Fixed Extension Length", NickName = "Fl", Description = "Fixed extension length" }),
      new ParamDefinition (new Param_Boolean () { Name = "Suppress Extension 1", NickName = "S1", Description = "Suppress extension 1" }),
      new ParamDefinition (new Param_Boolean () { Name = "Suppress Extension 2", NickName = "S2", Description = "Suppress extension 2" }),
      new ParamDefinition (new Param_Number () { Name = "Baseline Spacing", NickName = "Bs", Description = "Baseline spacing" }),
      new ParamDefinition (new Param_Number () { Name = "Centermark Size", NickName = "Cs", Description = "Centermark size" }),
      new ParamDefinition (new Param_Integer () { Name = "Centermark Type", NickName = "Ct", Description = "Centermark type: " +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.None}) No centermark display" +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.Mark}) Mark only" +
        $"\r\n{(int)DimensionStyle.CenterMarkStyle.MarkAndLines}) Mark and lines to radius" }),
      new ParamDefinition (new Param_String () { Name = "Decimal Separator", NickName = "S", Description = "Decimal separator" })
    };
    #endregion

    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    /// <summary>
    /// Grasshopper uses this id to recognise the component when saved definitions are loaded, so it
    /// must stay fixed.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{28f6d54b-68cf-4044-a1ff-6949aae1921b}");
    protected override Bitmap Icon => BitmapExtension.LoadSVG("DimensionAttribute");
    public Component_AnnotationStyleDimensions() : base("Annotation Dimension Settings", "AS-Dimension", "Annotation Style Dimension Settings", ModuleOptions.ComponentsCategory, "Annotations") { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Either forwards the incoming settings unchanged or rebuilds them with the overrides applied,
    /// then publishes the settings and each property of the result.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // If the settings input can't be read, the solve stops here and no outputs are set. A
      // successful read may still yield null, which is handled further down.
      if (!TryGetData<AnnotationDimensionSettings>(DA, inputs[0].Param.Name, out var dimSettings))
        return;

      // Each override is read into a nullable value, where null means "leave this property as it
      // is". Enumeration inputs come in as integers, so a value may fall outside the enum's
      // defined members; the checks below catch that case.
      TryGetData(DA, inputs[1].Param.Name, out bool? isViewOriented);
      TryGetData(DA, inputs[2].Param.Name, out DimensionStyle.TextLocation? textLocation);
      TryGetData(DA, inputs[3].Param.Name, out DimensionStyle.LeaderContentAngleStyle? textRotation);
      TryGetData(DA, inputs[4].Param.Name, out bool? isRadialTextViewOriented);
      TryGetData(DA, inputs[5].Param.Name, out DimensionStyle.TextLocation? radialTextLocation);
      TryGetData(DA, inputs[6].Param.Name, out DimensionStyle.LeaderContentAngleStyle? radialTextRotation);
      TryGetData(DA, inputs[7].Param.Name, out double? dimLinesExtension);
      TryGetData(DA, inputs[8].Param.Name, out double? extLinesExtension);
      TryGetData(DA, inputs[9].Param.Name, out double? extLinesOffset);
      TryGetData(DA, inputs[10].Param.Name, out bool? enableFixedExt);
      TryGetData(DA, inputs[11].Param.Name, out double? fixedExtLength);
      TryGetData(DA, inputs[12].Param.Name, out bool? suppressExt1);
      TryGetData(DA, inputs[13].Param.Name, out bool? suppressExt2);
      TryGetData(DA, inputs[14].Param.Name, out double? baselineSpacing);
      TryGetData(DA, inputs[15].Param.Name, out double? centermarkSize);
      TryGetData(DA, inputs[16].Param.Name, out DimensionStyle.CenterMarkStyle? centermarkStyle);
      // Only the first character of this string is used later, and a null or empty string leaves
      // the separator unchanged.
      TryGetData(DA, inputs[17].Param.Name, out string decimalSeparator);

      // When none of the overrides holds a value, this whole block is skipped and the incoming
      // settings object is passed to the outputs as it is.
      if (AnyHasValue(isViewOriented, textLocation, textRotation, isRadialTextViewOriented, radialTextLocation, radialTextRotation, dimLinesExtension, 
                      extLinesExtension, extLinesOffset, enableFixedExt, fixedExtLength, suppressExt1, suppressExt2, baselineSpacing, centermarkSize, 
                      centermarkStyle, decimalSeparator))
      {
        // HorizontalToScreen is a defined member of the enum but is rejected here, which keeps the
        // accepted values to the two listed in the input description. For example, entering
        // HorizontalToScreen's integer value passes Enum.IsDefined and then fails the second test.
        if ((textLocation.HasValue && (!Enum.IsDefined(typeof(DimensionStyle.TextLocation), textLocation) 
                                        || textLocation == DimensionStyle.TextLocation.HorizontalToScreen)))
        {
          // Every validation runs before any attribute is changed, so returning here leaves
          // nothing half applied. In that case the solve produces an error and sets no outputs.
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{ textLocation }' is not a valid text location value");
          return;
        }

        // Unlike text location, every defined rotation member is accepted, including Rotated.
        if (textRotation.HasValue && !Enum.IsDefined(typeof(DimensionStyle.LeaderContentAngleStyle), textRotation))
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{ textRotation }' is not a valid text rotation value");
          return;
        }

        // Uses the same rule as the plain text location: the value must be a defined member and
        // must not be HorizontalToScreen.
        if (radialTextLocation.HasValue && (!Enum.IsDefined(typeof(DimensionStyle.TextLocation), radialTextLocation) 
                                        || radialTextLocation == DimensionStyle.TextLocation.HorizontalToScreen))
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{ radialTextLocation }' is not a valid radial text location value");
          return;
        }

        if (radialTextRotation.HasValue && !Enum.IsDefined(typeof(DimensionStyle.LeaderContentAngleStyle), radialTextRotation))
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{ radialTextRotation }' is not a valid radial text rotation value");
          return;
        }

        // Any defined centermark style is accepted, including None.
        if (centermarkStyle.HasValue && !Enum.IsDefined(typeof(DimensionStyle.CenterMarkStyle), centermarkStyle))
        {
          this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{ centermarkStyle }' is not a valid centermark type value");
          return;
        }

        // When the settings input is empty, the overrides are applied on top of freshly
        // constructed default attributes rather than on existing settings.
        var attributes = dimSettings?.ToAttributes() ?? new AnnotationDimensionSettings.Attributes();
        // The boolean is mapped onto the orientation enum: true becomes InView and false becomes
        // InPlane. Leaving the input empty keeps the existing orientation.
        if (isViewOriented != null)
          attributes.TextOrientation = Convert.ToBoolean(isViewOriented) ? TextOrientation.InView : TextOrientation.InPlane;
        if (textLocation != null)
          attributes.TextLocation = (DimensionStyle.TextLocation)textLocation;
        if (textRotation != null)
          attributes.TextAngleType = (DimensionStyle.LeaderContentAngleStyle)textRotation;
        // Radial orientation follows the same true/false mapping as the plain text orientation
        // above.
        if (isRadialTextViewOriented != null)
          attributes.RadialTextOrientation = Convert.ToBoolean(isRadialTextViewOriented) ? TextOrientation.InView : TextOrientation.InPlane;
        if (dimLinesExtension != null)
          attributes.DimensionLineExtension = (double)dimLinesExtension;
        if (extLinesExtension != null)
          attributes.ExtensionLineExtension = (double)extLinesExtension;
        if (extLinesOffset != null)
          attributes.ExtensionLineOffset = (double)extLinesOffset;
        if (enableFixedExt != null)
          attributes.FixedExtension = (bool)enableFixedExt;
        if (fixedExtLength != null)
          attributes.FixedExtensionLength = (double)fixedExtLength;
        if (suppressExt1 != null)
          attributes.SuppressExtension1 = (bool)suppressExt1;
        if (suppressExt2 != null)
          attributes.SuppressExtension2 = (bool)suppressExt2;
        if (baselineSpacing != null)
          attributes.BaselineSpacing = (double)baselineSpacing;
        if (centermarkSize != null)
          attributes.CentermarkSize = (double)centermarkSize;
        // Radial location and rotation are applied after the numeric fields, but each assignment
        // sets a separate property, so the order of these assignments does not change the result.
        if (radialTextLocation != null)
          attributes.RadialTextLocation = (DimensionStyle.TextLocation)radialTextLocation;
        if (radialTextRotation != null)
          attributes.RadialTextAngleType = (DimensionStyle.LeaderContentAngleStyle)radialTextRotation;
        if (centermarkStyle != null)
          attributes.CentermarkStyle = (DimensionStyle.CenterMarkStyle)centermarkStyle;
        // Takes only the first character of the string. For example, ",." sets the separator to
        // ','. An empty string is skipped, which avoids indexing past the end.
        if (!string.IsNullOrEmpty(decimalSeparator))
          attributes.DecimalSeparator = decimalSeparator[0];
        // The as cast produces null when the converted model data is not an
        // AnnotationDimensionSettings. In that case the output block below is skipped.
        dimSettings = attributes.ToModelData() as AnnotationDimensionSettings;
      }

      // This test also covers a null settings input when no overrides were given, so nothing is
      // written on that path.
      if (dimSettings is object)
      {
        // i advances once per call, so the calls below must stay in the same order as the outputs
        // table. Output 0 is the settings object itself and output 17 is the decimal separator.
        int i = 0;
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings);
        // Turns the nullable orientation back into the boolean form used by the input: InView
        // gives true, any other set value gives false, and an unset orientation gives null instead
        // of defaulting to false.
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.TextOrientation.HasValue ? dimSettings.TextOrientation == TextOrientation.InView : (bool?)null);
        // Enumeration properties are written as they are, even though the matching inputs are
        // integer parameters.
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.TextLocation);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.TextAngleType);
        // Uses the same three-way mapping for the radial orientation, so an unset value stays null
        // rather than reading as false.
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.RadialTextOrientation.HasValue ? dimSettings.RadialTextOrientation == TextOrientation.InView : (bool?)null);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.RadialTextLocation);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.RadialTextAngleType);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.DimensionLineExtension);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.ExtensionLineExtension);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.ExtensionLineOffset);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.FixedExtension);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.FixedExtensionLength);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.SuppressExtension1);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.SuppressExtension2);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.BaselineSpacing);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.CentermarkSize);
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.CentermarkStyle);
        // Last entry, index 17, matching the final row of the outputs table.
        TrySetData(DA, outputs[i++].Param.Name, () => dimSettings.DecimalSeparator);
      }
    }
  }
}
