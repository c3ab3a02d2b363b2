/*
 * Builds a world-directional Rhino light from optional inputs. Each property comes from its own
 * input when given, otherwise from an incoming light, otherwise from a fixed default.
 * SolveInstance reads the seven inputs in the order of the inputs array, checks the direction,
 * fills a newly created light and writes the same seven values out in the order of the outputs
 * array. The incoming light is only read, and every solve outputs a new light object. When the
 * light's attenuation type is above Constant, intensity is multiplied by 1000 on the way in and
 * divided by 1000 on the way out.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents.Properties;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_DirectionalLight : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{1cc79cc4-7839-4e6e-ba3f-c5a3e0c4a88f}");

        protected override System.Drawing.Bitmap Icon => Resources.DirectionalLight_24x24;

        public Component_DirectionalLight() : base("Directional Light", "D-Light", "Directional Light", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
        {
        }

        /// <summary>
        /// SolveInstance reads these by position through inIndex, so each entry's index must match
        /// the variable it fills. Every entry is optional, so any subset of them can override the
        /// incoming light.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_Light(){Name = "Directional Light", NickName = "Dl", Description = "The directional light", Optional = true}, ParamRelevance.Binding),
            new ParamDefinition(new Param_Point(){Name = "Location", NickName = "L", Description = "Location of the directional light", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Vector(){Name = "Direction", NickName = "D", Description = "Direction of the light rays", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean(){Name = "Enabled", NickName = "E", Description = "Defines if the light is turned on (True) or off (False)", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Colour() {Name = "Colour", NickName = "C", Description = "Diffuse color", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Number() {Name = "Intensity", NickName = "I", Description = "Light intensity\r\n[0.0..∞)", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Number(){Name = "Shadow Intensity", NickName = "Si", Description = "Shadow intensity\r\n[0.0..1.0]", Optional = true }, ParamRelevance.Secondary),
        };
        /// <summary>
        /// Mirrors the inputs one for one and is written by position through outIndex, so
        /// reordering it also means reordering the TrySetData calls.
        /// </summary>
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_Light(){Name = "Directional Light", NickName = "Dl", Description = "The directional light"}, ParamRelevance.Binding),
            new ParamDefinition(new Param_Point(){Name = "Location", NickName = "L", Description = "Location of the directional light" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Vector(){Name = "Direction", NickName = "D", Description = "Direction of the light rays" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean(){Name = "Enabled", NickName = "E", Description = "Defines if the light is turned on (True) or off (False)", }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Colour() {Name = "Colour", NickName = "C", Description = "Diffuse color" }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Number() {Name = "Intensity", NickName = "I", Description = "Light intensity\r\n[0.0..∞)" }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Number(){Name = "Shadow Intensity", NickName = "Si", Description = "Shadow intensity\r\n[0.0..1.0]"}, ParamRelevance.Secondary),
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inIndex = 0;
            // Each value is nullable, so an input without data can fall through to the incoming
            // light or a default below. A false return ends the solve with no outputs.
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out GH_Light gHLight)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Point3d? location)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out Vector3d? direction)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out bool? enabled)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out System.Drawing.Color? colour)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out double? intensity)) return;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out double? shadowIntensity)) return;
            // When nothing at all is supplied there is nothing to build a light from, so no
            // outputs are set.
            if (gHLight == null && location == null && direction == null && enabled == null && colour == null && intensity == null && shadowIntensity == null) return;
            // A zero or invalid vector gives no usable ray direction and is rejected before any
            // light is built. A missing direction is allowed and falls back below.
            if (direction.HasValue && (!direction.Value.IsValid || direction.Value.IsZero))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Direction is invalid");
                return;
            }
            // The style is set here, so the result is world-directional whatever the style of the
            // incoming light.
            GH_Light m_light = new GH_Light(new Light())
            {
                Value =
                {
                    LightStyle = LightStyle.WorldDirectional
                }
            };
            Light cam = m_light.Value;
            // Every property uses the same fallback chain: this input, then the incoming light's
            // value, then a default (origin, (-10,-10,-10), enabled, white).
            cam.Location = location ?? gHLight?.Value?.Location ?? Point3d.Origin;
            Light light = m_light.Value;
            Vector3d vector3d = direction ?? gHLight?.Value?.Direction ?? new Vector3d(-10, -10, -10);
            light.Direction = vector3d;
            Light cam2 = m_light.Value;
            cam2.IsEnabled = enabled ?? gHLight?.Value?.IsEnabled ?? true;
            Light cam3 = m_light.Value;
            cam3.Diffuse = colour ?? gHLight?.Value?.Diffuse ?? System.Drawing.Color.White;
            if (intensity.HasValue)
            {
                // There is no upper bound, so -3 becomes 0 and 5 stays 5.
                intensity = RhinoMath.Clamp(intensity.Value, 0, double.MaxValue);
            }
            // The factor is 1000 when attenuation is above Constant and 1 otherwise. For example,
            // an input of 2.5 is stored as 2500 and read back as 2.5. A null input makes the whole
            // product null, so the incoming light's intensity is used unscaled, or 1 if there is
            // none.
            m_light.Value.Intensity = (intensity * ((m_light.Value.AttenuationType > Light.Attenuation.Constant) ? 1000 : 1)) ?? gHLight?.Value?.Intensity ?? 1;
            if (shadowIntensity.HasValue)
            {
                // Kept within [0, 1], so 1.4 becomes 1 and -0.2 becomes 0.
                shadowIntensity = RhinoMath.Clamp(shadowIntensity.Value, 0, 1);
            }
            m_light.Value.ShadowIntensity = shadowIntensity ?? gHLight?.Value?.ShadowIntensity ?? 1;

            int outIndex = 0;
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light);
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.Location);
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.Direction);
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.IsEnabled);
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.Diffuse);
            // Divides by the same factor used when storing, so this output is on the same scale as
            // the Intensity input.
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.Intensity / ((m_light.Value.AttenuationType > Light.Attenuation.Constant) ? 1000 : 1));
            TrySetData(DA, outputs[outIndex++].Param.Name, () => m_light.Value.ShadowIntensity);
        }
    }
}
