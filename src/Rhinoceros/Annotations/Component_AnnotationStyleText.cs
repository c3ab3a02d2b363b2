/*
 * Builds an annotation text settings value from an optional incoming one, overrides whichever
 * font, height, gap, mask, orientation, alignment and fit properties are supplied, and outputs the
 * result along with each property on its own. SolveInstance reads the inputs in the same order as
 * the static inputs array and checks every enumerated integer before changing anything. Only when
 * AnyHasValue reports an override does it turn the settings into a mutable Attributes object,
 * apply the overrides, and convert it back to model data; otherwise the incoming settings pass
 * straight through. Outputs are written in the order of the outputs array, with the mask and
 * orientation properties mapped back to the integer and boolean forms the inputs accept.
 */
using System;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using static Rhino.DocObjects.DimensionStyle;
using Rhino.Collections;

namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// Grasshopper component whose inputs and outputs share the same thirteen fields, so its output
    /// can feed another instance's input to adjust it further.
    /// </summary>
    public class Component_AnnotationStyleText : ZuiComponent
    {
        #region Inputs & Outputs

        /// <summary>
        /// Array order is a contract: SolveInstance reads these by walking an index from 0, so
        /// inserting, removing or reordering an entry means changing the matching TryGetData line
        /// too. Entry 0 is the bound settings value, and every entry is optional, so any subset can
        /// be overridden.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition (new Param_AnnotationTextSettings () { Name = "Text Settings", NickName = "Te", Description = "Text Settings", Optional = true}, ParamRelevance.Binding),
            new ParamDefinition (new Param_ModelFont () { Name = "Font", NickName = "F", Description = "Typography font", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Text Height", NickName = "Th", Description = "Text Height", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Text Gap", NickName = "Tg", Description = "Text Gap", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Mask", NickName = "M", Description = "Mask: \r\n0) None\r\n1) Background\r\n2) Solid Color\r\n", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Colour () { Name = "Mask Colour", NickName = "Mc", Description = "Mask Colour", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Mask Margins", NickName = "Mm", Description = "Mask Margins", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Mask Frame", NickName = "Mf", Description = "Mask frame: \r\n" + $"{MaskFrame.NoFrame:D}) None\r\n" + $"{MaskFrame.RectFrame:D}) Rectangular\r\n" + $"{MaskFrame.CapsuleFrame:D}) Capsule\r\n" , Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Boolean () { Name = "View Oriented", NickName = "Vo", Description = "Text orientated to view", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Boolean () { Name = "Draw Forward", NickName = "Df", Description = "Text reads forward when viewed from behind", Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer ()
            {
                Name = "Horizontal Alignment",
                NickName = "Ha",
                Description = "Horizontal text alignment: \r\n" + $"{TextHorizontalAlignment.Left:D}) Left - Attach at left of text lines (Independent of glyphs being displayed)\r\n" + $"{TextHorizontalAlignment.Center:D}) Center - Attach point at center of text horizontal advance (not glyph bounding box)\r\n" + $"{TextHorizontalAlignment.Right:D}) Right - Attach point at right text horizontal advance (not glyph bounding box)\r\n" + $"{TextHorizontalAlignment.Auto:D}) Auto - Used for Leaders only. Attach point adjusts to Right or Left depending on leader tail direction in view\r\n" + $"If tail direction is to the Left, alignment is Right. If tail direction is to the Right, alignment is Left.",
                Optional = true
            }, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Vertical Alignment", NickName = "Va", Description = "Vertical text alignment: \r\n" + $"{TextVerticalAlignment.Top:D}) Top - Attach to top of an \"I\" on the first line. (Independent of glyphs being displayed)\r\n"  + $"{TextVerticalAlignment.Middle:D}) Middle - Attach to middle of text vertical advance. (Independent of glyphs being displayed)\r\n"  + $"{TextVerticalAlignment.Bottom:D}) Bottom - Attach to the basline of the last line. (Independent of glyphs being displayed.)\r\n" , Optional = true}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer ()
            {
                Name = "Fit Text",
                NickName = "Ft",
                Description = "Fit text: \r\n" + $"{TextFit.Auto:D}) Auto - Display inside when space permits\r\n" + $"{TextFit.TextInside:D}) Text Inside - Force text inside extensions\r\n" + $"{TextFit.TextRight:D}) Text Right - Force text outside to the right of extensions\r\n" + $"{TextFit.TextLeft:D}) Text Left - Force text outside to the left of extensions\r\n" + $"{TextFit.TextHintRight:D}) Text Hint Right - Move text outside to the right of extensions when it won't fit inside\r\n" + $"{TextFit.TextHintLeft:D}) Text Hint Left - Move text outside to the left of extensions when it won't fit inside\r\n",
                Optional = true
            }, ParamRelevance.Primary),
        };

        /// <summary>
        /// Mirrors the inputs array field for field, and SolveInstance writes these with its own
        /// running index, so the two arrays and the write sequence must be kept in the same order.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition (new Param_AnnotationTextSettings () { Name = "Text Settings", NickName = "Te", Description = "Text Settings"}, ParamRelevance.Binding),
            new ParamDefinition (new Param_ModelFont () { Name = "Font", NickName = "F", Description = "Typography font"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Text Height", NickName = "Th", Description = "Text Height"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Text Gap", NickName = "Tg", Description = "Text Gap"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Mask", NickName = "M", Description = "Mask: \r\n0) None\r\n1) Background\r\n2) Solid Color\r\n"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Colour () { Name = "Mask Colour", NickName = "Mc", Description = "Mask Colour"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Number () { Name = "Mask Margins", NickName = "Mm", Description = "Mask Margins"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Mask Frame", NickName = "Mf", Description = "Mask frame: \r\n"  + $"{MaskFrame.NoFrame:D}) None\r\n" + $"{MaskFrame.RectFrame:D}) Rectangular\r\n" + $"{MaskFrame.CapsuleFrame:D}) Capsule\r\n"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Boolean () { Name = "View Oriented", NickName = "Vo", Description = "Text orientated to view"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Boolean () { Name = "Draw Forward", NickName = "Df", Description = "Text reads forward when viewed from behind"}, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer ()
            {
                Name = "Horizontal Alignment",
                NickName = "Ha",
                Description = "Horizontal text alignment: \r\n" + $"{TextHorizontalAlignment.Left:D}) Left - Attach at left of text lines (Independent of glyphs being displayed)\r\n" + $"{TextHorizontalAlignment.Center:D}) Center - Attach point at center of text horizontal advance (not glyph bounding box)\r\n" + $"{TextHorizontalAlignment.Right:D}) Right - Attach point at right text horizontal advance (not glyph bounding box)\r\n" + $"{TextHorizontalAlignment.Auto:D}) Auto - Used for Leaders only. Attach point adjusts to Right or Left depending on leader tail direction in view\r\n" + $"If tail direction is to the Left, alignment is Right. If tail direction is to the Right, alignment is Left."
            }, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer () { Name = "Vertical Alignment", NickName = "Va", Description = "Vertical text alignment: \r\n" + $"{TextVerticalAlignment.Top:D}) Top - Attach to top of an \"I\" on the first line. (Independent of glyphs being displayed)\r\n" + $"{TextVerticalAlignment.Middle:D}) Middle - Attach to middle of text vertical advance. (Independent of glyphs being displayed)\r\n" + $"{TextVerticalAlignment.Bottom:D}) Bottom - Attach to the basline of the last line. (Independent of glyphs being displayed.)\r\n" }, ParamRelevance.Primary),
            new ParamDefinition (new Param_Integer ()
            {
                Name = "Fit Text",
                NickName = "Ft",
                Description = "Fit text: \r\n" + $"{TextFit.Auto:D}) Auto - Display inside when space permits\r\n" + $"{TextFit.TextInside:D}) Text Inside - Force text inside extensions\r\n" + $"{TextFit.TextRight:D}) Text Right - Force text outside to the right of extensions\r\n" + $"{TextFit.TextLeft:D}) Text Left - Force text outside to the left of extensions\r\n" + $"{TextFit.TextHintRight:D}) Text Hint Right - Move text outside to the right of extensions when it won't fit inside\r\n" + $"{TextFit.TextHintLeft:D}) Text Hint Left - Move text outside to the left of extensions when it won't fit inside\r\n"
            }, ParamRelevance.Primary),
        };

        #endregion

        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{67f33fe0-84aa-4c2d-869b-bcd9506d1174}");
        protected override Bitmap Icon => BitmapExtension.LoadSVG("TextAttribute");
        public Component_AnnotationStyleText() : base("Annotation Text Settings", "AS-Text", "Annotation Style Text Settings", ModuleOptions.ComponentsCategory, "Annotations") { }
        /// <summary>
        /// Both properties return the static arrays, so every instance of the component shares the
        /// same parameter definitions.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The index is incremented after each read, so the statements below must stay in array
            // order for each name to match its variable.
            var iInput = 0;
            // A failed read of the settings input ends the solve with no outputs written;
            // textSettings may still be null after a successful read, which the ?. and the null
            // check further down allow for.
            if (!TryGetData(DA, inputs[iInput++].Param.Name, out AnnotationTextSettings? textSettings))
                return;

            // Return values are ignored from here on; each override is detected later through
            // HasValue or a null check on its out variable, so an empty input leaves that property
            // as it was.
            TryGetData(DA, inputs[iInput++].Param.Name, out ModelFont? font);
            TryGetData(DA, inputs[iInput++].Param.Name, out double? textHeight);
            TryGetData(DA, inputs[iInput++].Param.Name, out double? gap);
            TryGetData(DA, inputs[iInput++].Param.Name, out int? maskColorSource);
            TryGetData(DA, inputs[iInput++].Param.Name, out Color? maskColor);
            TryGetData(DA, inputs[iInput++].Param.Name, out double? margin);
            TryGetData(DA, inputs[iInput++].Param.Name, out MaskFrame? maskFrame);
            TryGetData(DA, inputs[iInput++].Param.Name, out bool? view);
            TryGetData(DA, inputs[iInput++].Param.Name, out bool? forward);
            // Alignment, fit and frame are read straight into nullable enum types, and the
            // Enum.IsDefined checks below reject any value that names no member.
            TryGetData(DA, inputs[iInput++].Param.Name, out TextHorizontalAlignment? horizontalAlignment);
            TryGetData(DA, inputs[iInput++].Param.Name, out TextVerticalAlignment? verticalAlignment);
            TryGetData(DA, inputs[iInput++].Param.Name, out TextFit? fit);

            // With no override at all, none of the checks or conversions run and textSettings goes
            // to the outputs as it was read.
            if (AnyHasValue(font, textHeight, gap,
                            maskColorSource, maskColor, margin, maskFrame,
                            view, forward, horizontalAlignment, verticalAlignment, fit))
            {
                // All checks run before the attributes are built, so an invalid value ends the
                // solve with an error and no outputs rather than a partly changed settings value.
                // Boxing a nullable that has a value boxes the enum itself, which is what
                // Enum.IsDefined tests.
                if (horizontalAlignment.HasValue && !Enum.IsDefined(typeof(TextHorizontalAlignment), horizontalAlignment))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{horizontalAlignment}' is not a valid horizontal text alignment value");
                    return;
                }

                // Same check and early return for the vertical alignment input.
                if (verticalAlignment.HasValue && !Enum.IsDefined(typeof(TextVerticalAlignment), verticalAlignment))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{verticalAlignment}' is not a valid vertical text alignment value");
                    return;
                }

                // Same check and early return for the fit text input.
                if (fit.HasValue && !Enum.IsDefined(typeof(TextFit), fit))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{fit}' is not a valid fit text value");
                    return;
                }

                // Only the offered values 0 to 2 pass; 0 takes the branch that turns the mask off.
                if (maskColorSource.HasValue && maskColorSource is < 0 or > 2)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{maskColorSource}' is not a valid mask colour source value");
                    return;
                }

                // Same check and early return for the mask frame input.
                if (maskFrame.HasValue && !Enum.IsDefined(typeof(MaskFrame), maskFrame))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{maskFrame}' is not a valid mask frame value");
                    return;
                }

                // When no settings came in, the overrides apply to a fresh Attributes object, so
                // properties not supplied stay as that object leaves them.
                var attributes = textSettings?.ToAttributes() ?? new AnnotationTextSettings.Attributes();

                // The font input is null-checked rather than tested with HasValue, and its Value
                // is what gets stored.
                if (font is not null)
                    attributes.Font = font.Value;

                // Nullable values are assigned as they are; properties whose inputs are empty keep
                // what ToAttributes gave them.
                if (textHeight.HasValue)
                    attributes.TextHeight = textHeight;

                if (gap.HasValue)
                    attributes.TextGap = gap;

                if (maskColorSource.HasValue)
                {
                    // The input is offset by one from MaskType because 0 is taken for no mask.
                    // Example: input 1 sets MaskType 0 and input 2 sets MaskType 1, both with the
                    // mask drawn.
                    if (maskColorSource == 1 || maskColorSource == 2)
                    {
                        attributes.DrawTextMask = true;
                        // The value is already limited to 1 or 2 here, so the byte cast and
                        // subtraction give 0 or 1.
                        attributes.MaskColorSource = (MaskType)((byte)maskColorSource.Value - 1);
                    }
                    else
                    {
                        // Input 0 both switches the mask off and clears the colour source, so the
                        // output side reports 0 for it.
                        attributes.DrawTextMask = false;
                        attributes.MaskColorSource = null;
                    }
                }

                // Mask colour, frame and margin are set independently of the mask source, so they
                // can be stored even while the mask is off.
                if (maskColor.HasValue)
                    attributes.MaskColor = maskColor;

                if (maskFrame.HasValue)
                    attributes.MaskFrame = maskFrame;

                if (margin.HasValue)
                    attributes.MaskOffset = margin;

                // True maps to InView and false to InPlane; the View Oriented output reverses this
                // mapping.
                if (view.HasValue)
                    attributes.TextOrientation = view.Value ? TextOrientation.InView : TextOrientation.InPlane;

                if (forward.HasValue)
                    attributes.DrawForward = forward;

                if (horizontalAlignment.HasValue)
                    attributes.TextHorizontalAlignment = horizontalAlignment;

                if (verticalAlignment.HasValue)
                    attributes.TextVerticalAlignment = verticalAlignment;

                if (fit.HasValue)
                    attributes.FitText = fit;

                // The as cast leaves textSettings null if ToModelData returns any other type, in
                // which case the null check below skips every output.
                textSettings = attributes.ToModelData() as AnnotationTextSettings;
            }

            // Outputs are written only when a settings value exists, either the one read in or the
            // one just built.
            if (textSettings is not null)
            {
                // Runs through the outputs array in order, in step with the write statements
                // below.
                var iOutput = 0;
                // The first output is the settings value itself, so it can be wired into another
                // instance's Text Settings input.
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.Font);
                // Properties go out as they are stored on the settings and may have no value.
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.TextHeight);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.TextGap);
                // This inverts the input mapping. An unset DrawTextMask gives null, a false one
                // gives 0, a set MaskColorSource gives its value plus one (1 or 2), and otherwise
                // the flag alone gives 1. Example: a MaskColorSource of 1 outputs 2, which read back as
                // input selects the same source.
                TrySetData(DA, outputs[iOutput++].Param.Name, () => !textSettings.DrawTextMask.HasValue ? (int?)null : !textSettings.DrawTextMask.Value ? 0 : textSettings.MaskColorSource.HasValue ? (int)textSettings.MaskColorSource + 1 : 1);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.MaskColor);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.MaskOffset);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.MaskFrame);
                // Gives null when the orientation is unset and true only for InView, so any other
                // orientation, InPlane included, outputs false.
                TrySetData(DA, outputs[iOutput++].Param.Name, () => !textSettings.TextOrientation.HasValue ? (bool?)null : textSettings.TextOrientation == TextOrientation.InView);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.DrawForward);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.TextHorizontalAlignment);
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.TextVerticalAlignment);
                // Fit is the last field in both arrays, so the running index ends here with one
                // write per output.
                TrySetData(DA, outputs[iOutput++].Param.Name, () => textSettings.FitText);
            }
        }
    }
}
