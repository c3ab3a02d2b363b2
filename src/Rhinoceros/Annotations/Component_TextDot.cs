/*
 * A Grasshopper component that creates or edits a Rhino text dot and reports its properties.
 * SolveInstance reads the optional incoming dot plus five editing inputs. When any editing input
 * has a value, it builds a new dot: it starts from a duplicate of the incoming dot, or from a
 * blank one, and overwrites only the supplied properties. The resulting dot, or the untouched
 * incoming one, is then written to six outputs. These outputs mirror the inputs, and both lists
 * are fixed once in the static constructor.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;

namespace IOComponents.Rhinoceros.Annotations
{
    public class Component_TextDot : ZuiComponent
    {
        /// <summary>
        /// Input and output definitions are shared by every instance of the component and filled
        /// once by the static constructor; SolveInstance indexes them by position.
        /// </summary>
        static readonly ParamDefinition[] inputs;
        static readonly ParamDefinition[] outputs;

        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{2da6cc22-3b17-40ff-909a-162f77a7d532}");

        protected override Bitmap Icon => BitmapExtension.LoadSVG("TextDotAttribute");

        public Component_TextDot() : base("Annotation Dot", "Dot", "Annotation Dot", ModuleOptions.ComponentsCategory, "Annotations")
        {
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The counter walks the inputs array in declaration order, so each read below must
            // stay in the same order as the static constructor's list.
            int i = 0;
            // When reading the binding input fails, the solve ends with nothing written; an absent
            // dot that still reads successfully continues with textDot null.
            if (!TryGetData<GH_TextDot>(DA, inputs[i++].Param.Name, out var textDot))
                return;
            TryGetData(DA, inputs[i++].Param.Name, out Point3d? location);
            TryGetData(DA, inputs[i++].Param.Name, out string primaryText);
            TryGetData(DA, inputs[i++].Param.Name, out string secondaryText);
            TryGetData(DA, inputs[i++].Param.Name, out int? textHeight);
            TryGetData(DA, inputs[i++].Param.Name, out ModelFont font);

            // The edit branch runs when AnyHasValue reports a value among the five editing inputs;
            // otherwise the incoming dot passes through unchanged.
            if (AnyHasValue(location, primaryText, secondaryText, textHeight, font))
            {
                // Without an incoming dot the only source for a position is Location, so a new dot
                // cannot be made without it.
                if (textDot is null && !location.HasValue)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                        "Assign a point to the 'Location' input to create a new text dot,\r\n" +
                        "or use the 'Annotation Dot' input to modify an existing one.");
                    return;
                }

                // The edit works on a shallow duplicate rather than the incoming geometry. The
                // fallback dot starts with a NaN point, but it is only reached here when Location
                // has a value, and since NaN never compares equal the next line always replaces
                // it.
                var attributes = textDot?.Value?.DuplicateShallow() as TextDot ?? new TextDot(string.Empty, new Point3d(double.NaN, double.NaN, double.NaN));
                // Each property is assigned only when its input is present and differs from the
                // current value, so missing inputs keep whatever the source dot had.
                if (location.HasValue && location.Value != attributes.Point) attributes.Point = location.Value;
                if (primaryText is object && primaryText != attributes.Text) attributes.Text = primaryText;
                if (secondaryText is object && secondaryText != attributes.SecondaryText) attributes.SecondaryText = secondaryText;
                if (textHeight.HasValue && textHeight.Value != attributes.FontHeight) attributes.FontHeight = textHeight.Value;
                // Fonts are compared and stored by their English quartet name, which is what the
                // dot keeps as its font face.
                if (font is object && font.Value.EnglishQuartetName != attributes.FontFace) attributes.FontFace = font.Value.EnglishQuartetName;

                // A new wrapper replaces the incoming reference, so the outputs below describe the
                // edited dot.
                textDot = new GH_TextDot(attributes);
            }

            // textDot is null only when no dot came in and nothing was edited; in that case all
            // outputs are left empty.
            if (textDot is object)
            {
                // The output counter follows the outputs array order, matching the six lines below
                // one to one.
                int o = 0;
                TrySetData(DA, outputs[o++].Param.Name, () => textDot);
                TrySetData(DA, outputs[o++].Param.Name, () => textDot.Location);
                TrySetData(DA, outputs[o++].Param.Name, () => textDot.PrimaryText);
                TrySetData(DA, outputs[o++].Param.Name, () => textDot.SecondaryText);
                TrySetData(DA, outputs[o++].Param.Name, () => textDot.TextHeight);
                TrySetData(DA, outputs[o++].Param.Name, () => textDot.Font);
            }
        }

        /// <summary>
        /// Every input is optional so the same component can either create a dot from a location or
        /// modify one passed in. The Location output is hidden by default.
        /// </summary>
        static Component_TextDot()
        {
            inputs = new[]
            {
                new ParamDefinition(new Param_TextDot
                {
                    Name = "Annotation Dot", NickName = "Ad", Description = "The Rhino annotation dot",
                    Optional = true
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Point
                {
                    Name = "Location", NickName = "L", Description = "Location of the annotation dot",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Primary Text", NickName = "T", Description = "Primary text to be displayed in the annotation dot",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Secondary Text", NickName = "Tx", Description = "Secondary text for the annotation dot",
                    Optional = true
                }, ParamRelevance.Secondary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Text Height", NickName = "H", Description = "Text Height",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_ModelFont
                {
                    Name = "Font", NickName = "F", Description = "Typography font",
                    Optional = true
                }, ParamRelevance.Secondary),
            };

            outputs = new[]
            {
                new ParamDefinition(new Param_TextDot
                {
                    Name = "Annotation Dot", NickName = "Ad", Description = "The Rhino annotation dot",
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Point
                {
                    Name = "Location", NickName = "L", Description = "Location of the annotation dot",
                    Hidden = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Primary Text", NickName = "T", Description = "Primary text to be displayed in the annotation dot",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Secondary Text", NickName = "Tx", Description = "Secondary text for the annotation dot",
                }, ParamRelevance.Secondary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Text Height", NickName = "H", Description = "Text Height"
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_ModelFont
                {
                    Name = "Font", NickName = "F", Description = "Typography font"
                }, ParamRelevance.Secondary),
            };
        }
    }
}
