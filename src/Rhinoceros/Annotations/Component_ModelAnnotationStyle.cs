/*
 * Builds or edits a Rhino model annotation style from Grasshopper inputs, then splits the
 * resulting style back into its name, model scale and settings groups. The input and output tables
 * list the same nine parameters in the same order, and SolveInstance walks each table by a running
 * index, so each read or write depends on that position. An incoming style supplies the starting
 * attributes, and any other supplied input overrides its own attribute. The outputs are then read
 * from whichever style results.
 */
using System;
using System.Drawing;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;

using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;


namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// A style editor whose parameters come from ParamDefinition tables rather than hand-registered
    /// inputs; the base class reads them through the Inputs and Outputs overrides.
    /// </summary>
    public class Component_ModelAnnotationStyle : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Grasshopper identifies this component type in saved definitions by this GUID, so
        /// changing it breaks any saved definition that already uses the component.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{62f8596e-ad64-4012-91d4-9fde13b96442}");

        /// <summary>
        /// The icon is loaded by resource name from an SVG each time the property is read.
        /// </summary>
        protected override Bitmap Icon => BitmapExtension.LoadSVG("AnnotationStyleAttribute");

        // Constructors.
        public Component_ModelAnnotationStyle() : base("Annotation Style", "Annotation Style", "Annotation Style", ModuleOptions.ComponentsCategory, "Annotations") { }

        /// <summary>
        /// Position matters: SolveInstance reads these in exactly this order with an incrementing
        /// index. Every input is optional, so a run with nothing connected is still solved. Only
        /// the style parameter is marked as Binding; the rest are Primary.
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] inputs =
{
            new ParamDefinition(
                new Param_ModelAnnotationStyle
                {
                    Name = "Annotation Style",
                    NickName = "As",
                    Description = "The Rhino model annotation style.",
                    Optional = true,
                },
                ParamRelevance.Binding
            ),
            new ParamDefinition(
                new Param_String()
                {
                    Name = "Name",
                    NickName = "N",
                    Description = "Annotation Style Name",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_Number()
                {
                    Name ="Model Scale",
                    NickName ="Ms",
                    Description = "Model space scale",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationTextSettings()
                {
                    Name ="Text Settings",
                    NickName ="Te",
                    Description = "Text Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationDimensionSettings()
                {
                    Name ="Dimension Settings",
                    NickName ="Di",
                    Description = "Dimension Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationArrowSettings()
                {
                    Name ="Arrow Settings",
                    NickName ="Ar",
                    Description = "Arrow Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationUnitsSettings()
                {
                    Name ="Units Settings",
                    NickName ="Un",
                    Description = "Units Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationLeaderSettings()
                {
                    Name ="Leader Settings",
                    NickName ="Le",
                    Description = "Leader Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition(
                new Param_AnnotationToleranceSettings()
                {
                    Name ="Tolerance Settings",
                    NickName ="To",
                    Description = "Tolerance Settings",
                    Optional = true,
                },
                ParamRelevance.Primary
            ),
        };

        /// <summary>
        /// Returns the shared static table, so every instance of the component uses the same
        /// definitions.
        /// </summary>
        protected override ParamDefinition[] Inputs => inputs;

        /// <summary>
        /// Mirrors the input table one for one. SolveInstance writes these by index in the same
        /// order, so inserting or moving an entry shifts every later output.
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] outputs =
        {
            new ParamDefinition
            (
                new Param_ModelAnnotationStyle()
                {
                    Name = "Annotation Style",
                    NickName = "As",
                    Description = "The Rhino model annotation style.",
                },
                ParamRelevance.Binding
            ),
            new ParamDefinition
            (
                new Param_String()
                {
                    Name = "Name",
                    NickName = "N",
                    Description = "Annotation Style Name",
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_Number()
                {
                    Name = "Model Scale",
                    NickName = "Ms",
                    Description = "Model space scale"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationTextSettings()
                {
                    Name = "Text Settings",
                    NickName = "Te",
                    Description = "Text Settings"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationDimensionSettings()
                {
                    Name = "Dimension Settings",
                    NickName = "Di",
                    Description = "Dimension Settings"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationArrowSettings()
                {
                    Name = "Arrow Settings",
                    NickName = "Ar",
                    Description = "Arrow Settings"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationUnitsSettings()
                {
                    Name = "Units Settings",
                    NickName = "Un",
                    Description = "Units Settings"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationLeaderSettings()
                {
                    Name = "Leader Settings",
                    NickName = "Le",
                    Description = "Leader Settings"
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_AnnotationToleranceSettings()
                {
                    Name = "Tolerance Settings",
                    NickName = "To",
                    Description = "Tolerance Settings"
                },
                ParamRelevance.Primary
            ),
        };

        /// <summary>
        /// Also a shared static table, like Inputs.
        /// </summary>
        protected override ParamDefinition[] Outputs => outputs;

        // Methods.
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // One counter steps through the input table so each read picks up the next parameter's
            // name.
            int arg = 0;
            // A false result from either of the first two reads stops the solve before any output
            // is set. The remaining reads ignore their result and leave their value empty when
            // nothing arrives.
            if (!TryGetData<ModelAnnotationStyle>(DA, inputs[arg++].Param.Name, out var style)) { return; }
            if (!TryGetData<string>(DA, inputs[arg++].Param.Name, out var name)) { return; }
            // Read into a nullable double so an absent scale stays null instead of becoming zero.
            TryGetData<double>(DA, inputs[arg++].Param.Name, out double? dimension_scale);
            TryGetData<AnnotationTextSettings>(DA, inputs[arg++].Param.Name, out var text_settings);
            TryGetData<AnnotationDimensionSettings>(DA, inputs[arg++].Param.Name, out var dimension_settings);
            TryGetData<AnnotationArrowSettings>(DA, inputs[arg++].Param.Name, out var arrow_settings);
            TryGetData<AnnotationUnitsSettings>(DA, inputs[arg++].Param.Name, out var units_settings);
            TryGetData<AnnotationLeaderSettings>(DA, inputs[arg++].Param.Name, out var leader_settings);
            TryGetData<AnnotationToleranceSettings>(DA, inputs[arg++].Param.Name, out var tolerance_settings);

            // Only a style or a name can anchor the result. Without one, the first output is left
            // empty even when a style is built below.
            var valid = style is object || name is object;
            // The incoming style is not among these values, so a style given alone skips the
            // rebuild and is passed through to the outputs unchanged.
            var has_any = AnyHasValue(
                    name, dimension_scale,
                    text_settings, dimension_settings, arrow_settings,
                    units_settings, leader_settings, tolerance_settings
                );

            // Rebuilding only happens when at least one override is present. Otherwise style keeps
            // whatever came in, possibly null.
            if (has_any)
            {
                // This is only a warning, so the build still runs. For example, if only Model
                // Scale is 2, a style is built from fresh attributes with DimensionScale 2. The
                // first output stays empty, but the Model Scale output reports 2.
                if (!valid) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Assign a 'Name' to create a new annotation style,\r\nor use the 'Annotation Style' input to modify an existing one.");
                // The name is checked before any attributes are touched. An invalid name reports
                // an error and returns with no outputs set.
                if (name != null && !Rhino.DocObjects.ModelComponent.IsValidComponentName(name)) { AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid annotation style name."); return; }
                // Starts from the existing style's attributes when one is connected, so any
                // setting not supplied below keeps that style's value. With no style, it starts
                // from default attributes.
                var attrs = style?.ToAttributes() ?? new ModelAnnotationStyle.Attributes();
                // The plain string is converted explicitly to ModelContentName, the type the
                // attribute expects.
                if (name != null) { attrs.Name = (ModelContentName) name; }
                // Zero is a real value here and is applied. Only a missing scale leaves the
                // existing one in place.
                if (dimension_scale.HasValue) { attrs.DimensionScale = dimension_scale; }
                if (text_settings != null) { attrs.TextSettings = text_settings; }
                if (dimension_settings != null) { attrs.DimensionSettings = dimension_settings; }
                if (arrow_settings != null) { attrs.ArrowSettings = arrow_settings; }
                if (units_settings != null) { attrs.UnitsSettings = units_settings; }
                if (leader_settings != null) { attrs.LeaderSettings = leader_settings; }
                if (tolerance_settings != null) { attrs.ToleranceSettings = tolerance_settings; }
                // Because of the as-cast, style becomes null if the built data is not a
                // ModelAnnotationStyle, and every output then comes out empty.
                style = attrs.ToModelData() as ModelAnnotationStyle;
            }

            // Resets the counter so the output table is walked from its first entry, in step with
            // the setter order below.
            arg = 0;
            // Each value is passed as a delegate, and the null-conditional reads make every output
            // empty when style is null rather than throwing.
            TrySetData<ModelAnnotationStyle>(DA, outputs[arg++].Param.Name, () => !valid ? default : style);
            TrySetData<ModelContentName?>(DA, outputs[arg++].Param.Name, () => style?.Name);
            TrySetData<double?>(DA, outputs[arg++].Param.Name, () => style?.DimensionScale);
            TrySetData<AnnotationTextSettings>(DA, outputs[arg++].Param.Name, () => style?.TextSettings);
            TrySetData<AnnotationDimensionSettings>(DA, outputs[arg++].Param.Name, () => style?.DimensionSettings);
            TrySetData<AnnotationArrowSettings>(DA, outputs[arg++].Param.Name, () => style?.ArrowSettings);
            TrySetData<AnnotationUnitsSettings>(DA, outputs[arg++].Param.Name, () => style?.UnitsSettings);
            TrySetData<AnnotationLeaderSettings>(DA, outputs[arg++].Param.Name, () => style?.LeaderSettings);
            TrySetData<AnnotationToleranceSettings>(DA, outputs[arg++].Param.Name, () => style?.ToleranceSettings);
        }
    }
}
