/*
 * A Grasshopper component that creates or edits a Rhino text entity. SolveInstance reads five
 * optional inputs and returns early if any read fails. It then merges the incoming entity's
 * dimension overrides with the text settings input. When a plane, text, style or settings value is
 * given, it builds a new entity from a duplicate of the incoming one, or a fresh one on the world
 * XY plane, and applies the style, overrides and text in that order. The entity and its plane,
 * text, style and settings are written to outputs defined once in the static constructor.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// Represents a Grasshopper component which creates a text entity object.
    /// </summary>
    public sealed class Component_TextEntity : Component_Annotation
    {
        /// <summary>
        /// Static definitions shared by all instances; their order fixes the positional indexing
        /// used in SolveInstance.
        /// </summary>
        static readonly ParamDefinition[] inputs;
        static readonly ParamDefinition[] outputs;

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{64fda9ad-68a6-4871-8031-ca71f6ba2a21}");

        protected override Bitmap Icon => BitmapExtension.LoadSVG("TextEntityAttribute");

        public Component_TextEntity() : base("Text Entity", "Text", "Text Entity", ModuleOptions.ComponentsCategory, "Annotations")
        {
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int i = 0;
            // Unlike the dot component, a failed read on any input stops the solve with no
            // outputs.
            if (!TryGetData<GH_TextEntity>(DA, inputs[i++].Param.Name, out var textEntity))
                return;
            if (!TryGetData<Plane>(DA, inputs[i++].Param.Name, out var plane))
                return;
            if (!TryGetData<string>(DA, inputs[i++].Param.Name, out var text))
                return;
            if (!TryGetData<ModelAnnotationStyle>(DA, inputs[i++].Param.Name, out var annotationStyle))
                return;
            if (!TryGetData<AnnotationTextSettings>(DA, inputs[i++].Param.Name, out var textSettings))
                return;

            // dimOverrides is null when there is no incoming entity.
            var dimOverrides = textEntity?.GetOverrides();
            // The overrides are passed by reference so the text settings can write into or replace
            // them. When textSettings is null the call is skipped and dimOverrides stays as read
            // from the entity.
            textSettings?.GetDimensionStyle(ref dimOverrides);

            // A plane, text, style or text settings input triggers a rebuild.
            if (plane.HasValue || text is object || textSettings is object || annotationStyle is object)
            {
                // Edits go to a shallow duplicate; if there is no incoming entity, or its value is
                // not a TextEntity, a new entity on WorldXY is made instead.
                var txt = textEntity?.Value?.DuplicateShallow() as TextEntity;
                if (txt is null)
                {
                    txt = new TextEntity();
                    txt.Plane = Plane.WorldXY;
                }


                if (plane.HasValue)
                {
                    txt.Plane = plane.Value;
                }

                // The style input takes precedence; without it the incoming entity's style is
                // carried over, and with neither the style is null.
                textEntity = new GH_TextEntity(txt, annotationStyle ?? textEntity?.Style);
                if (textEntity.Style is object)
                {
                    // The parent dimension style is taken from the annotation style before the
                    // overrides are applied on the next line.
                    textEntity.Value.ParentDimensionStyle = textEntity.Style.ToDimensionStyle(null);
                }
                textEntity.SetOverrides(dimOverrides);

                // Plain text is set after the style and overrides, so it is laid out on the final
                // entity.
                if (text is object)
                {
                    textEntity.PlainText = text;
                }

                // An entity that was wrapped is wrapped again so its layout follows the new text
                // and style.
                if(textEntity?.Value?.TextIsWrapped == true)
                {
                    textEntity.Value.WrapText();
                }
            }

            // textEntity is null only when nothing came in and no rebuild ran.
            if (textEntity is object)
            {
                int o = 0;
                TrySetData(DA, outputs[o++].Param.Name, () => textEntity);
                TrySetData(DA, outputs[o++].Param.Name, () => textEntity.Value.Plane);
                TrySetData(DA, outputs[o++].Param.Name, () => textEntity.PlainText);
                TrySetData(DA, outputs[o++].Param.Name, () => textEntity.Style);
                // The settings output is built from dimOverrides, which already include any text
                // settings input, rather than read back from the entity.
                TrySetData(DA, outputs[o++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
            }
        }

        /// <summary>
        /// All inputs are optional, so an entity can be created from scratch or modified. The Plane
        /// output is hidden by default.
        /// </summary>
        static Component_TextEntity()
        {
            inputs = new[]
            {
                new ParamDefinition(new Param_TextEntity
                {
                    Name = "Text Entity", NickName = "T", Description = "The Rhino text entity",
                    Optional = true
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Plane
                {
                    Name = "Plane", NickName = "P", Description = "Plane that this text entity lies on",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Text", NickName = "Tx", Description = "Plain text to be displayed in the text entity",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_ModelAnnotationStyle
                {
                    Name = "Style", NickName = "As", Description = "The annotation style.",
                    Optional = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_AnnotationTextSettings
                {
                    Name = "Text Settings", NickName = "Te", Description = "Text Settings",
                    Optional = true
                }, ParamRelevance.Secondary),
            };

            outputs = new[]
            {
                new ParamDefinition(new Param_TextEntity
                {
                    Name = "Text Entity", NickName = "T", Description = "The Rhino text entity"
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Plane
                {
                    Name = "Plane", NickName = "P", Description = "Plane that this text entity lies on",
                    Hidden = true
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_String
                {
                    Name = "Text", NickName = "Tx", Description = "Plain text to be displayed in the text entity"
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_ModelAnnotationStyle
                {
                    Name = "Style", NickName = "As", Description = "The annotation style."
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_AnnotationTextSettings
                {
                    Name = "Text Settings", NickName = "Te", Description = "Text Settings"
                }, ParamRelevance.Secondary),
            };
        }
    }
}
