/*
 * Builds or edits the tolerance part of an annotation style, taking an optional tolerance settings
 * object plus optional overrides for format, resolutions, upper and lower values and height scale.
 * The static constructor fills two shared definition arrays, and SolveInstance reads and writes
 * them by position, so the order of the definitions must match the order of the reads and writes.
 * When any override is given, negative resolutions and height scale are clamped to zero and the
 * format is checked against the enum. The settings are then turned into attributes, the supplied
 * fields are overwritten, and the result is converted back to settings before being split into the
 * outputs.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using static Rhino.DocObjects.DimensionStyle;
using System;

namespace IOComponents.Rhinoceros.Annotations
{
    public class Component_AnnotationStyleTolerances : ZuiComponent
    {
        /// <summary>
        /// Runs once for the type, so every instance of the component shares the same two
        /// definition arrays.
        /// </summary>
        static Component_AnnotationStyleTolerances()
        {
            // Every input is optional and only the first is a Binding parameter. The format
            // description prints each enum member with the D format, so the listed numbers always
            // follow the enum's actual values.
            inputs = new ParamDefinition[]
            {
                new ParamDefinition(new Param_AnnotationToleranceSettings
                {
                    Name = "Tolerance Settings",
                    NickName = "To",
                    Description = "Tolerance Settings",
                    Optional = true,
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Tolerance Format",
                    NickName = "Tf",
                    Description = "Tolerance format: \r\n" +
                    $"{ToleranceDisplayFormat.None:D}) None - no tolerance display\r\n" +
                    $"{ToleranceDisplayFormat.Symmetrical:D}) Symmetrical - symmetrical +/- tolerance\r\n" +
                    $"{ToleranceDisplayFormat.Deviation:D}) Deviation - distance +tol, -tol\r\n" +
                    $"{ToleranceDisplayFormat.Limits:D}) Limits - distance with upper and lower limits\r\n",
                    Optional = true,
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Tolerance Resolution",
                    NickName = "Tr",
                    Description = "Tolerance resolution",
                    Optional = true,
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Alt. Tolerance Resolution",
                    NickName = "Ar",
                    Description = "Alternate tolerance resolution",
                    Optional = true,
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Upper Value",
                    NickName = "Uv", 
                    Description = "Tolerance upper value",
                    Optional = true,
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Lower Value",
                    NickName = "Lv",
                    Description = "Tolerance lower value",
                    Optional = true,
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Height Scale",
                    NickName = "Hs", 
                    Description = "Tolerance height scale",
                    Optional = true,
                }, ParamRelevance.Primary),
        };
            // Mirrors the inputs one for one and in the same order, so the same counter position
            // refers to the same field on both sides.
            outputs = new ParamDefinition[]
            {
                new ParamDefinition(new Param_AnnotationToleranceSettings
                {
                    Name = "Tolerance Settings",
                    NickName = "To",
                    Description = "Tolerance Settings",
                }, ParamRelevance.Binding),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Tolerance Format",
                    NickName = "Tf",
                    Description = "Tolerance format: \r\n" +
                    $"{ToleranceDisplayFormat.None:D}) None - no tolerance display\r\n" +
                    $"{ToleranceDisplayFormat.Symmetrical:D}) Symmetrical - symmetrical +/- tolerance\r\n" +
                    $"{ToleranceDisplayFormat.Deviation:D}) Deviation - distance +tol, -tol\r\n" +
                    $"{ToleranceDisplayFormat.Limits:D}) Limits - distance with upper and lower limits\r\n",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Tolerance Resolution",
                    NickName = "Tr",
                    Description = "Tolerance resolution",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Integer
                {
                    Name = "Alt. Tolerance Resolution",
                    NickName = "Ar",
                    Description = "Alternate tolerance resolution",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Upper Value",
                    NickName = "Uv",
                    Description = "Tolerance upper value",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Lower Value",
                    NickName = "Lv",
                    Description = "Tolerance lower value",
                }, ParamRelevance.Primary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Tolerance Height Scale",
                    NickName = "Hs",
                    Description = "Tolerance height scale",
                }, ParamRelevance.Primary),
        };
        }

        /// <summary>
        /// Combines two exposure flags with a bitwise OR.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.quarternary | GH_Exposure.obscure;

        /// <summary>
        /// Grasshopper finds saved instances of a component by this Guid, so it must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{3cfd77d3-30d0-45f6-adeb-ea8defed58d3}");

        /// <summary>
        /// Loads the icon by resource name through an extension helper.
        /// </summary>
        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("ToleranceAttribute");

        /// <summary>
        /// Passes the display name, nickname, description, category and the "Annotations"
        /// subcategory to the base component.
        /// </summary>
        public Component_AnnotationStyleTolerances() 
            : base("Annotation Tolerance Settings", "AS-Tolerance", "Annotation Style Tolerance Settings", ModuleOptions.ComponentsCategory, "Annotations") { }

        /// <summary>
        /// Returns the shared static array rather than a copy.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // i walks the inputs in declaration order and each read advances it, so adding or
            // reordering a definition without changing the reads misaligns every later field.
            int i = 0;
            // If the settings read reports failure, the solve ends with nothing written.
            if (!TryGetData<AnnotationToleranceSettings>(DA, inputs[i++].Param.Name, out var tolSettings))
                return;
            // The value arrives through an integer parameter but is read as the enum type, so it
            // can hold a number that names no member. It is null when nothing is supplied.
            TryGetData<ToleranceDisplayFormat>(DA, inputs[i++].Param.Name, out ToleranceDisplayFormat? toleranceFormat);
            TryGetData<int>(DA, inputs[i++].Param.Name, out int? toleranceResolution);
            TryGetData<int>(DA, inputs[i++].Param.Name, out int? alternateToleranceResolution);
            TryGetData<double>(DA, inputs[i++].Param.Name, out double? toleranceUpperValue);
            TryGetData<double>(DA, inputs[i++].Param.Name, out double? toleranceLowerValue);
            TryGetData<double>(DA, inputs[i++].Param.Name, out double? toleranceHeightScale);

            // The edit branch runs only when AnyHasValue accepts the six optional values.
            // Otherwise the incoming settings pass to the outputs unchanged.
            if (AnyHasValue(toleranceFormat, toleranceResolution, alternateToleranceResolution, toleranceUpperValue, toleranceLowerValue, toleranceHeightScale))
            {
                // Clamps negative resolutions and height scale to zero; for example, a resolution
                // of -2 becomes 0. The upper and lower values are not clamped and may be negative.
                if (toleranceResolution is int tr && tr < 0) toleranceResolution = 0;
                if (alternateToleranceResolution is int ar && ar < 0) alternateToleranceResolution = 0;
                if (toleranceHeightScale is double ts && ts < 0) toleranceHeightScale = 0.0;

                // Enum.IsDefined accepts only values that match a declared member. Any other
                // integer raises a warning and ends the solve before any attribute is changed, so
                // no output is written.
                if (toleranceFormat.HasValue && !Enum.IsDefined(typeof(ToleranceDisplayFormat), toleranceFormat))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{toleranceFormat}' is not a valid tolerance format value");
                    return;
                }

                // Starts from the incoming settings' attributes when there are any, or from fresh
                // attributes, which lets the component create settings from nothing.
                var attributes = tolSettings?.ToAttributes() ?? new AnnotationToleranceSettings.Attributes();

                // Each field below is overwritten only when its input was supplied, so fields that
                // were left unset keep their earlier values.
                if (toleranceResolution.HasValue)
                    attributes.ToleranceResolution = toleranceResolution;

                if (alternateToleranceResolution.HasValue)
                    attributes.AlternateToleranceResolution = alternateToleranceResolution;

                if (toleranceUpperValue.HasValue)
                    attributes.ToleranceUpperValue = toleranceUpperValue;

                if (toleranceLowerValue.HasValue)
                    attributes.ToleranceLowerValue = toleranceLowerValue;

                if (toleranceFormat.HasValue)
                    attributes.ToleranceFormat = toleranceFormat;

                if (toleranceHeightScale.HasValue)
                    attributes.ToleranceHeightScale = toleranceHeightScale;

                // The cast with as yields null if ToModelData returns some other type, and in that
                // case the outputs stay empty.
                tolSettings = attributes.ToModelData() as AnnotationToleranceSettings;
            }

            // Outputs are written only when settings are present, connected or built from the edit
            // inputs. With neither, every output stays empty.
            if (tolSettings is object)
            {
                // Resets the counter so the outputs are written in the same order as their
                // definitions.
                i = 0;
                // Each value is handed over as a delegate, and TrySetData decides whether and when
                // to evaluate it.
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.ToleranceFormat);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.ToleranceResolution);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.AlternateToleranceResolution);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.ToleranceUpperValue);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.ToleranceLowerValue);
                TrySetData(DA, outputs[i++].Param.Name, () => tolSettings.ToleranceHeightScale);
            }
        }

        /// <summary>
        /// Assigned only in the static constructor and read by position in SolveInstance.
        /// </summary>
        static readonly ParamDefinition[] inputs;
        static readonly ParamDefinition[] outputs;
    }
}
