/*
 * Builds a leader settings value for annotation styles from an optional incoming settings value
 * plus individual overrides, and then splits the result back out into its separate fields.
 * SolveInstance reads the inputs strictly in the order of the inputs array. When at least one
 * override has a value, it clamps the landing length, rejects integers that match no enum member,
 * and copies each given override onto an attributes copy of the incoming settings (or onto fresh
 * attributes). It then rebuilds the settings from those attributes. The outputs are written in the
 * order of the outputs array, so both arrays and the read and write sequences must stay aligned.
 */
namespace IOComponents.Rhinoceros.Annotations
{
  using Grasshopper.Kernel;
  using Grasshopper.Kernel.Parameters;
  using Grasshopper.Rhinoceros.Annotations;
  using Grasshopper.Rhinoceros.Annotations.Params;
  using Rhino.DocObjects;
  using System;

  /// <summary>
  /// A Grasshopper component whose parameter lists come from the static definition arrays below
  /// rather than from registration overrides.
  /// </summary>
  public class Component_AnnotationStyleLeaders : ZuiComponent
  {
    /// <summary>
    /// The order here is the contract with SolveInstance, which fetches inputs by position through
    /// an incrementing index: moving, adding or removing an entry without editing the matching
    /// TryGetData call shifts every later value into the wrong variable. Every input is optional.
    /// Each integer description takes its numbers from the enum itself, through an (int) cast with
    /// the D format, so the listed numbers stay in step with the enum values.
    /// </summary>
    private static readonly ParamDefinition[] inputs =
    {
      new
      (
        new Param_AnnotationLeaderSettings
        {
          Name        = "Leader Settings",
          NickName    = "Le",
          Description = "Leader Settings",
          Optional    = true
        },
        ParamRelevance.Binding
      ),
      new
      (
        new Param_Integer
        {
          Name        = "Leader Curve Type",
          NickName    = "Ct",
          Description = $"Leader curve type: \r\n" +
                        $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.None:D}) None\r\n" +
                        $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.Polyline:D}) Polyline\r\n" +
                        $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.Spline:D}) Spline",
          Optional    = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Boolean
        {
          Name        = "Has Landing",
          NickName    = "Hl",
          Description = "Has landing",
          Optional    = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Number
        {
          Name        = "Landing Length",
          NickName    = "Ll",
          Description = "Landing length",
          Optional    = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Boolean
        {
          Name        = "View Oriented",
          NickName    = "Vo",
          Description = "Text orientated to view",
          Optional    = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name        = "Horizontal Text Alignment",
          NickName    = "Ha",
          Description = $"Horizontal text alignment: \r\n" +
                        $"{(int) TextHorizontalAlignment.Left:D}) "                                                                                      +
                        $"Left - Attach at left of text lines " +
                        $"(Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextHorizontalAlignment.Center:D}) " +
                        $"Center - Attach point at center of text horizontal advance " +
                        $"(not glyph bounding box)\r\n" +
                        $"{(int) TextHorizontalAlignment.Right:D}) "                                                                                          +
                        $"Right - Attach point at right text horizontal advance " +
                        $"(not glyph bounding box)\r\n" +
                        $"{(int) TextHorizontalAlignment.Auto:D}) " +
                        $"Auto - Used for Leaders only. Attach point adjusts to Right or Left" +
                        $" depending on leader tail direction in view\r\nIf tail direction is" +
                        $" to the Left, alignment is Right. If tail direction is to the " +
                        $"Right, alignment is Left.",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name        = "Vertical Text Alignment",
          NickName    = "Va",
          Description = $"Vertical text alignment: \r\n" +
                        $"{(int) TextVerticalAlignment.Top:D}) "                                                          +
                        $"Top - Attach to top of an \"I\" on the first line. (Independent" +
                        $" of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.MiddleOfTopLine:D}) " +
                        $"Middle of first line - Attach to middle of an \"I\" on the first" +
                        $" line. (Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.BottomOfTopLine:D}) " +
                        $"Bottom of first line - Attach to baseline of first line. " +
                        $"(Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.Middle:D}) "               +
                        $"Middle - Attach to middle of text vertical advance." +
                        $" (Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.MiddleOfBottomLine:D}) " +
                        $"Middle of last line - Attach to the basline of the last line." +
                        $" (Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.Bottom:D}) "                  +
                        $"Bottom - Attach to the basline of the last line. " +
                        $"(Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextVerticalAlignment.BottomOfBoundingBox:D}) " +
                        $"Bottom of bounding box - Attach to the bottom of the bounding box" +
                        $" of the visible glyphs\r\n",
          Optional = true
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name = "Leader Text Orientation",
          NickName = "To",
          Description =
            $"Text orientation: \r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Horizontal:D}) " +
            $"Horizontal - Text is horizontal in the annotation object's plane\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Aligned:D}) " +
            $"Aligned - Text is aligned with last leader direction or dimension line\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Rotated:D}) " +
            $"Custom - Text is rotated using an explicit angle",
          Optional    = true
        },
        ParamRelevance.Primary
      )
    };

    /// <summary>
    /// Mirrors the inputs one for one, in the same order, so the outputs can be read back from the
    /// same settings. SolveInstance writes them by position, so this order must match the
    /// TrySetData sequence at the end of the method. These outputs carry no Optional flag.
    /// </summary>
    private static readonly ParamDefinition[] outputs = {
       new
       (
          new Param_AnnotationLeaderSettings
          {
            Name = "Leader Settings", NickName = "Le", Description = "Leader Settings"
          },
          ParamRelevance.Binding
       ),
       new
       (
        new Param_Integer
        {
          Name = "Leader Curve Type", NickName = "Ct",
          Description =
            $"Leader curve type: \r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.None:D}) None\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.Polyline:D}) Polyline\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderCurveStyle.Spline:D}) Spline"
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Boolean
        {
          Name = "Has Landing", NickName = "Hl", Description = "Has landing"
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Number
        {
          Name = "Landing Length", NickName = "Ll", Description = "Landing length"
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Boolean
        {
          Name = "View Oriented", NickName = "Vo", Description = "Text orientated to view"
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name = "Horizontal Text Alignment",
          NickName = "Ha",
          Description = $"Horizontal text alignment: \r\n" +
                        $"{(int) TextHorizontalAlignment.Left:D}) " +
                        $"Left - Attach at left of text lines " +
                        $"(Independent of glyphs being displayed)\r\n" +
                        $"{(int) TextHorizontalAlignment.Center:D}) " +
                        $"Center - Attach point at center of text horizontal advance " +
                        $"(not glyph bounding box)\r\n" +
                        $"{(int) TextHorizontalAlignment.Right:D}) " +
                        $"Right - Attach point at right text horizontal advance " +
                        $"(not glyph bounding box)\r\n" +
                        $"{(int) TextHorizontalAlignment.Auto:D}) " +
                        $"Auto - Used for Leaders only. Attach point adjusts to Right or Left" +
                        $" depending on leader tail direction in view\r\nIf tail direction is" +
                        $" to the Left, alignment is Right. If tail direction is to the " +
                        $"Right, alignment is Left."
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name = "Vertical Text Alignment",
          NickName = "Va",
          Description = $"Vertical text alignment: \r\n" +
            $"{(int) TextVerticalAlignment.Top:D}) "+
            $"Top - Attach to top of an \"I\" on the first line. (Independent" +
            $" of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.MiddleOfTopLine:D}) " +
            $"Middle of first line - Attach to middle of an \"I\" on the first" +
            $" line. (Independent of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.BottomOfTopLine:D}) " +
            $"Bottom of first line - Attach to baseline of first line. " +
            $"(Independent of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.Middle:D}) "           +
            $"Middle - Attach to middle of text vertical advance." +
            $" (Independent of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.MiddleOfBottomLine:D}) " +
            $"Middle of last line - Attach to the basline of the last line." +
            $" (Independent of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.Bottom:D}) "              +
            $"Bottom - Attach to the basline of the last line. " +
            $"(Independent of glyphs being displayed)\r\n" +
            $"{(int) TextVerticalAlignment.BottomOfBoundingBox:D}) " +
            $"Bottom of bounding box - Attach to the bottom of the bounding box" +
            $" of the visible glyphs\r\n"
        },
        ParamRelevance.Primary
      ),
      new
      (
        new Param_Integer
        {
          Name = "Leader Text Orientation", NickName = "To",
          Description = $"Text orientation: \r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Horizontal:D}) " +
            $"Horizontal - Text is horizontal in the annotation object's plane\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Aligned:D}) " +
            $"Aligned - Text is aligned with last leader direction or dimension line\r\n" +
            $"{(int) Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle.Rotated:D}) " +
            $"Custom - Text is rotated using an explicit angle"
        },
        ParamRelevance.Primary
      )
    };

    /// <summary>
    /// The two exposure flags are combined with a bitwise OR: quarternary picks the toolbar section
    /// and obscure marks the component as hidden from the default toolbar.
    /// </summary>
    public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
    /// <summary>
    /// Grasshopper identifies component instances by this GUID, so it must never change once
    /// definitions that use this component have been saved.
    /// </summary>
    public override Guid ComponentGuid => new Guid("{ba19c081-5242-47f7-9555-caea0467a3e6}");

    protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("LeaderSettingsAttribute");

    /// <summary>
    /// Passes, in order, the display name, nickname, description, category and subcategory to the
    /// base component.
    /// </summary>
    public Component_AnnotationStyleLeaders()
      : base
      (
        "Annotation Leader Settings", "AS-Leaders",
        "Annotation Style Leader Settings",
        ModuleOptions.ComponentsCategory, "Annotations"
      )
    { }

    /// <summary>
    /// The base class builds the component's parameters from these shared static arrays, and the
    /// same arrays are used as lookup tables for parameter names in SolveInstance.
    /// </summary>
    protected override ParamDefinition[] Inputs  => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    /// <summary>
    /// Passes the incoming settings through unchanged when no override has a value. Otherwise it
    /// applies the overrides on top of the incoming settings and outputs the rebuilt value together
    /// with each of its fields.
    /// </summary>
    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Input cursor: each TryGetData call advances it once, so the calls below must keep the
      // exact order of the inputs array.
      int           iI = 0;
      AnnotationLeaderSettings settings;
      // If reading the settings input fails, the method stops before touching any output. A
      // successful read can still leave settings null, which the rest of the method allows for
      // with a null-conditional and a null check.
      if (!TryGetData(DA, inputs[iI++].Param.Name, out settings))
        return;

      // The integer input is read straight into a nullable enum. A null here means no override,
      // and the later HasValue checks rely on that.
      TryGetData(DA, inputs[iI++].Param.Name,
        out Rhino.DocObjects.DimensionStyle.LeaderCurveStyle? curveStyle);
      TryGetData(DA, inputs[iI++].Param.Name, out bool? hasLanding);
      TryGetData(DA, inputs[iI++].Param.Name, out double? landingLength);
      // True here stands for view-oriented text and false for text in the annotation plane; see
      // the mapping where the attribute is set.
      TryGetData(DA, inputs[iI++].Param.Name, out bool? textOrientation);
      TryGetData(DA, inputs[iI++].Param.Name, out TextHorizontalAlignment? horizontalTextAlignment);
      TryGetData(DA, inputs[iI++].Param.Name, out TextVerticalAlignment? verticalTextAlignment);
      TryGetData(DA, inputs[iI++].Param.Name,
        out Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle? contentAngleStyle);

      // Each nullable is boxed into an object, and a nullable without a value boxes to null. If
      // none of the seven overrides holds a value, this whole block is skipped and settings passes
      // straight through to the outputs, including when it is null.
      if
      (
        AnyHasValue(new object[]
        {
          curveStyle,
          hasLanding,
          landingLength,
          textOrientation,
          horizontalTextAlignment,
          verticalTextAlignment,
          contentAngleStyle
        })
      )
      {
        // Negative landing lengths are clamped rather than rejected. For example, -2.5 becomes 0,
        // while 3 is kept as is.
        if (landingLength is { } length && length < 0)
        {
          landingLength = 0d;
        }

        // An integer input converted to an enum can hold any integer, so Enum.IsDefined filters
        // out numbers that match no declared member. On failure the method warns and returns, so
        // no outputs are set for this solution, even though the clamp above has already run.
        if (curveStyle is { } style && !Enum.IsDefined(typeof(Rhino.DocObjects.DimensionStyle.LeaderCurveStyle), style))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            $"'{style}' is not a valid leader curve type value");
          return;
        }

        // Same validation as for the curve type, applied to the horizontal alignment, with a
        // warning and an early return when the value matches no TextHorizontalAlignment member.
        if (horizontalTextAlignment is { } hAlign &&
            !Enum.IsDefined(typeof(TextHorizontalAlignment), hAlign))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            $"'{hAlign}' is not a valid horizontal text alignment value");
          return;
        }

        // Same validation for the vertical alignment, checked against TextVerticalAlignment.
        if (verticalTextAlignment is { } vAlign && !Enum.IsDefined(typeof(TextVerticalAlignment), vAlign))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            $"'{vAlign}' is not a valid vertical text alignment value");
          return;
        }

        // Same validation for the text orientation input, checked against LeaderContentAngleStyle;
        // this is the last check before the attributes are built.
        if (contentAngleStyle is { } angleStyle &&
            !Enum.IsDefined(typeof(Rhino.DocObjects.DimensionStyle.LeaderContentAngleStyle), angleStyle))
        {
          AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
            $"'{angleStyle}' is not a valid leader text orientation value");
          return;
        }

        // Starting from the incoming settings' attributes means any field with no override keeps
        // its incoming value. With no incoming settings, fresh attributes are used and only the
        // given overrides are filled in.
        var attributes = settings?.ToAttributes() ?? new AnnotationLeaderSettings.Attributes();
        // Each override is copied only when it has a value, so an empty input never erases a field
        // inherited from the incoming settings.
        if (curveStyle.HasValue)
        {
          attributes.CurveType = curveStyle;
        }
        if (hasLanding.HasValue)
        {
          attributes.HasLanding = hasLanding;
        }
        if (landingLength.HasValue)
        {
          attributes.LandingLength = landingLength;
        }
        if (textOrientation.HasValue)
        {
          // Converts the boolean input to the attribute's orientation: true gives InView and false
          // gives InPlane.
          attributes.TextOrientation = textOrientation.Value ?
            TextOrientation.InView :
            TextOrientation.InPlane;
        }
        if (horizontalTextAlignment.HasValue)
        {
          attributes.TextHorizontalAlignment = horizontalTextAlignment;
        }
        if (verticalTextAlignment.HasValue)
        {
          attributes.TextVerticalAlignment = verticalTextAlignment;
        }
        if (contentAngleStyle.HasValue)
        {
          attributes.ContentAngleType = contentAngleStyle;
        }
        // The as cast yields null if the rebuilt model data is not an AnnotationLeaderSettings. In
        // that case the null check below leaves all outputs unset.
        settings = attributes.ToModelData() as AnnotationLeaderSettings;
      }

      // Guards the outputs: with null settings (from the input or from the cast above), nothing is
      // written.
      if (settings is not null)
      {
        // Output cursor: it must advance through the outputs array in the same order as that array
        // is declared.
        int iO = 0;
        // Each value is handed over as a lambda over the settings, and every field output reads
        // from the same settings value that goes to the first output.
        TrySetData(DA, outputs[iO++].Param.Name, () => settings);
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.CurveType);
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.HasLanding);
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.LandingLength);
        // Reverses the boolean mapping used on input: InView gives true, any other orientation
        // gives false, and an unset orientation gives a null bool.
        TrySetData(DA, outputs[iO++].Param.Name,
          () => settings.TextOrientation is { } orientation ? orientation == TextOrientation.InView : default(bool?));
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.TextHorizontalAlignment);
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.TextVerticalAlignment);
        // The last output, paired with the eighth entry of the outputs array.
        TrySetData(DA, outputs[iO++].Param.Name, () => settings.ContentAngleType);
      }
    }
  }
}
