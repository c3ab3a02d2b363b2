/*
 * Exposes a Grasshopper component that reads a Rhino light, optionally overrides its enabled
 * state, diffuse colour, intensity, shadow intensity and falloff, and returns the resulting light
 * along with each of those attributes. SolveInstance reads the static input definitions by
 * position, in order. It edits a duplicate of the light only when at least one override is
 * supplied, then writes every output from that light. When the falloff's integer value is above
 * zero, intensity is multiplied by a thousand on the way in and divided by the same factor on the
 * way out.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;
using Rhino;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_ModelLight : ZuiComponent
    {
        /// <summary>
        /// The order here must match the sequence of reads in SolveInstance, which finds each
        /// parameter by stepping an index through this array; only the first entry, the light, is
        /// not optional.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Light
            {
                Name = "Light",
                NickName = "L",
                Description = "The light",
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Boolean
            {
                Name = "Enabled",
                NickName = "E",
                Description = "Defines if the light is turned on (True) or off (False)",

                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Colour
            {
                Name = "Colour",
                NickName = "C",
                Description = "Diffuse color",

                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
            {
                Name = "Intensity",
                NickName = "I",
                Description = "Light intensity" + Environment.NewLine + "[0.0..∞)",

                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
            {
                Name = "Shadow Intensity",
                NickName = "Si",
                Description = "Shadow intensity" + Environment.NewLine + "[0.0..1.0]",

                Optional = true,
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer
            {
                Name = "Falloff",
                NickName = "F",
                Description = "Falloff: " + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.Constant}) Constant" + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.Linear}) Linear" + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.InverseSquared}) Inverse Squared" + Environment.NewLine,

                Optional = true,
            }, ParamRelevance.Primary),
        };
        /// <summary>
        /// Mirrors the inputs so each edited attribute can be read back; SolveInstance writes these
        /// by position in this same order.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Light
            {
                Name = "Light",
                NickName = "L",
                Description = "The light",
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Boolean
            {
                Name = "Enabled",
                NickName = "E",
                Description = "Defines if the light is turned on (True) or off (False)",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Colour
            {
                Name = "Colour",
                NickName = "C",
                Description = "Diffuse color",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
            {
                Name = "Intensity",
                NickName = "I",
                Description = "Light intensity" + Environment.NewLine + "[0.0..∞)",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Number
            {
                Name = "Shadow Intensity",
                NickName = "Si",
                Description = "Shadow intensity" + Environment.NewLine + "[0.0..1.0]",
            }, ParamRelevance.Primary),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_Integer
            {
                Name = "Falloff",
                NickName = "F",
                Description = "Falloff: " + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.Constant}) Constant" + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.Linear}) Linear" + Environment.NewLine +
                              $"{(int)Rhino.Geometry.Light.Attenuation.InverseSquared}) Inverse Squared" + Environment.NewLine,

                Optional = true,
            }, ParamRelevance.Primary),
        };

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Grasshopper matches saved definitions to this component through this id, so it has to
        /// stay constant.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{A9DF4095-08A3-401F-8670-5CBCBE05206F}");
        protected override Bitmap Icon
        {
            get
            {
                return Resources.ModelLight_24x24;
            }
        }

        public Component_ModelLight()
          : base("Light Attributes",
                 "Light",
                 "Modify or inspect the attributes of a light.",
                 ModuleOptions.ComponentsCategory,
                 ModuleOptions.SceneSubcategory)
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inputIndex = 0;
            // Each read returns early when it fails, so no outputs are set for that solution; the
            // optional attributes are null-checked below to decide what to override.
            if (!TryGetData<GH_Light>(DA, inputs[inputIndex++].Param.Name, out var light)) return;
            if (!TryGetData<bool>(DA, inputs[inputIndex++].Param.Name, out var enabled)) return;
            if (!TryGetData<System.Drawing.Color>(DA, inputs[inputIndex++].Param.Name, out var colour)) return;
            if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var intensity)) return;
            if (!TryGetData<double>(DA, inputs[inputIndex++].Param.Name, out var shadowIntensity)) return;
            if (!TryGetData<Rhino.Geometry.Light.Attenuation>(DA, inputs[inputIndex++].Param.Name, out var falloff)) return;

            // The light is copied only when some override is present, so an unedited light passes
            // straight through and the incoming value is not changed in place.
            if (enabled != null ||
                colour != null ||
                intensity != null ||
                shadowIntensity != null ||
                falloff != null)
            {
                light = light.Duplicate() as GH_Light;
                if (enabled != null) light.Value.IsEnabled = enabled.Value;
                if (colour != null) light.Value.Diffuse = colour.Value;
                // Falloff is applied before intensity because the intensity scale depends on the
                // light's attenuation type after this edit.
                if (falloff != null) light.Value.AttenuationType = falloff.Value;
                // The stored intensity is a thousand times the input for falloffs whose integer
                // value is above zero, and equal to the input otherwise; it is then clamped at
                // zero. For example, 2.5 with such a falloff is stored as 2500, and -3 becomes 0.
                if (intensity != null) light.Value.Intensity =
                        RhinoMath.Clamp(intensity.Value * ((int)light.Value.AttenuationType > 0 ? 1e3 : 1.0), 0, double.MaxValue);
                // Values outside the unit range are pinned to its ends, so 1.4 is stored as 1.0
                // and -0.2 as 0.
                if (shadowIntensity != null) light.Value.ShadowIntensity = RhinoMath.Clamp(shadowIntensity.Value, 0, 1.0);
            }

            int outputIndex = 0;
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light.Value.IsEnabled);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light.Value.Diffuse);
            // Divides by the same factor used on input, so a stored 2500 under a falloff above
            // zero reports 2.5, and the input and output ranges agree.
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light.Value.Intensity / ((int)light.Value.AttenuationType > 0 ? 1e3 : 1.0));
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light.Value.ShadowIntensity);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => light.Value.AttenuationType);
        }
    }
}
