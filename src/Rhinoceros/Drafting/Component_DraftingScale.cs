/*
 * Reads and optionally changes the drafting scale settings of the active Rhino document: model and
 * layout space annotation scaling, model space hatch scaling with its factor, and the linetype
 * scale. SolveInstance reads five optional inputs by the names in the static input table. It
 * applies each supplied value that differs from the document's current one, all inside one undo
 * record. It then reads the same five settings back from the document onto the outputs. When the
 * component is added to a document, any input or output still named "Hatch Scale Enabled" is
 * renamed "Hatch Scaling" so the name-based lookups in SolveInstance find it.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Rhino;
using System;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Drafting
{
    public class Component_DraftingScale : ZuiComponent
    {
        #region Metadata

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quarternary | GH_Exposure.obscure; }
        }

        public override Guid ComponentGuid
        {
            // Grasshopper identifies this component type in saved definitions by this GUID, so it
            // must stay fixed.
            get { return new Guid(@"{accca90f-6fb7-4c68-b8f4-dcfa3a68dd6c}"); }
        }

        protected override Bitmap Icon
        {
            get { return BitmapExtension.LoadSVG(@"DraftingModelSpaceScale"); }
        }

        #endregion

        public Component_DraftingScale() : base(@"Drafting Scale", @"Drafting Scale",
          @"Get or set the scale factor for annotations, linetypes, and/or hatch patterns.",
          ModuleOptions.ComponentsCategory, ModuleOptions.DraftingSubcategory) { }

        /// <summary>
        /// SolveInstance reads these by position through a running index, so their order must match
        /// the order of its TryGetData calls. Every input is optional; a missing value leaves that
        /// document setting unchanged.
        /// </summary>
        static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Annotation Model Scaling",
                NickName = @"Ams",
                Description = @"Enable model space scaling for annotations",
                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Annotation Layout Scaling",
                NickName = @"Als",
                Description = @"Enable layout space scaling for annotations",
                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Hatch Scaling",
                NickName = @"Hs",
                Description = @"Enable model space scaling for hatches",
                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = @"Hatch Scale",
                NickName = @"Hsf",
                Description = @"The model space hatch pattern scale factor",
                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = @"Linetype Scale",
                NickName = @"Lsf",
                Description = @"The model space linetype scale factor",
                Optional = true,
            }, ParamRelevance.Primary),
        };

        /// <summary>
        /// Same names and order as the inputs. SolveInstance fills them by position in this order
        /// after applying any changes.
        /// </summary>
        static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Annotation Model Scaling",
                NickName = @"Ams",
                Description = @"Enable model space scaling for annotations",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Annotation Layout Scaling",
                NickName = @"Als",
                Description = @"Enable layout space scaling for annotations",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = @"Hatch Scaling",
                NickName = @"Hs",
                Description = @"Enable model space scaling for hatches",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = @"Hatch Scale",
                NickName = @"Hsf",
                Description = @"The model space hatch pattern scale factor",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = @"Linetype Scale",
                NickName = @"Lsf",
                Description = @"The model space linetype scale factor",
            }, ParamRelevance.Primary),
        };

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Runs the rename before the base call, so the parameter is found by its current name when
        /// solving.
        /// </summary>
        public override void AddedToDocument(GH_Document document)
        {
            var hatch = Params.Input.FirstOrDefault(x => x.Name == @"Hatch Scale Enabled");
            if (hatch != null)
                hatch.Name = @"Hatch Scaling";

            var parameter = Params.Output.FirstOrDefault(x => x.Name == @"Hatch Scale Enabled");
            if (parameter != null)
                parameter.Name = @"Hatch Scaling";

            base.AddedToDocument(document);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inouti = 0;
            // If any read fails, solving stops before the document is touched and no outputs are
            // set.
            if (!TryGetData(DA, inputs[inouti++].Param.Name, out bool? annotation_model_scaling))
                return;
            if (!TryGetData(DA, inputs[inouti++].Param.Name, out bool? annotation_layout_scaling))
                return;
            if (!TryGetData(DA, inputs[inouti++].Param.Name, out bool? hatch_scaling))
                return;
            if (!TryGetData(DA, inputs[inouti++].Param.Name, out double? hatch_scale))
                return;
            if (!TryGetData(DA, inputs[inouti++].Param.Name, out double? linetype_scale))
                return;

            var document = Grasshopper.Instances.ActiveRhinoDoc;
            // With no active Rhino document there is nothing to read or change, so all outputs
            // stay empty.
            if (document is null)
                return;

            // Groups every change into one undo step named after the component, so a single undo
            // reverts them together. The finally block closes the record even if a setter throws.
            var undoRecord = document.BeginUndoRecord(Name);
            try
            {
                // The non-short-circuit & evaluates both sides. With no value, the lifted
                // comparison counts as unequal, but HasValue is false, so the whole test is false.
                // Value is therefore read only when a value exists and differs.
                if (annotation_model_scaling.HasValue & annotation_model_scaling != document.ModelSpaceAnnotationScalingEnabled)
                    document.ModelSpaceAnnotationScalingEnabled = annotation_model_scaling.Value;

                if (annotation_layout_scaling.HasValue & annotation_layout_scaling != document.LayoutSpaceAnnotationScalingEnabled)
                    document.LayoutSpaceAnnotationScalingEnabled = annotation_layout_scaling.Value;

                // Factors at or below SqrtEpsilon, including zero and negatives, are ignored. For
                // example, 0 keeps the current scale, while 0.5 is applied if the current scale
                // is, say, 1.
                if (linetype_scale.HasValue && linetype_scale > RhinoMath.SqrtEpsilon && linetype_scale != document.Linetypes.LinetypeScale)
                    document.Linetypes.LinetypeScale = linetype_scale.Value;

                // Uses the same positive threshold as the linetype scale. A hatch factor of 0 or
                // -2 is skipped and leaves the document value unchanged.
                if (hatch_scale.HasValue && hatch_scale > RhinoMath.SqrtEpsilon && hatch_scale != document.ModelSpaceHatchScale)
                    document.ModelSpaceHatchScale = hatch_scale.Value;

                if (hatch_scaling.HasValue & hatch_scaling != document.ModelSpaceHatchScalingEnabled)
                    document.ModelSpaceHatchScalingEnabled = hatch_scaling.Value;
            }
            finally
            {
                document.EndUndoRecord(undoRecord);
            }

            // The outputs come from the document rather than the inputs, so skipped or rejected
            // inputs still report the values actually in effect.
            int inouto = 0;
            TrySetData(DA, outputs[inouto++].Param.Name, () => document.ModelSpaceAnnotationScalingEnabled);
            TrySetData(DA, outputs[inouto++].Param.Name, () => document.LayoutSpaceAnnotationScalingEnabled);
            TrySetData(DA, outputs[inouto++].Param.Name, () => document.ModelSpaceHatchScalingEnabled);
            TrySetData(DA, outputs[inouto++].Param.Name, () => document.ModelSpaceHatchScale);
            TrySetData(DA, outputs[inouto++].Param.Name, () => document.Linetypes.LinetypeScale);
        }
    }
}
