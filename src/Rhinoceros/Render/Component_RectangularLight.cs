/*
 * A Grasshopper component that builds a Rhino rectangular light from an optional existing light
 * plus optional per-property overrides. Each input is read in declaration order; for each property
 * the supplied value wins, then the value of the incoming light, then a fixed default. A new light
 * is always created, so the incoming light is only read, never changed. The finished light and its
 * resolved properties are written to outputs that mirror the inputs one for one.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Rhino;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_RectangularLight : ZuiComponent
    {
        #region Inputs & outputs
        /// <summary>
        /// Every input is optional, and SolveInstance reads them by position through a running
        /// index, so reordering, inserting or removing entries here changes which value each read
        /// receives. The falloff description prints each attenuation member with the "D" format,
        /// which writes its numeric value, so the text shows the integers a user must type.
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_Light()
            {
                Name = "Rectangular Light",
                NickName = "Rl",
                Description = "The Rhino rectangular light",
                Optional = true
            },
                ZuiComponent.ParamRelevance.Binding),
            new ParamDefinition(new Param_Plane
            {
                Name = "Plane",
                NickName = "P",
                Description = "The plane of the rectangular light",
                Optional = true
            }, ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Number()
            {
                Name = "Length",
                NickName = "L",
                Description = "Length dimension of the rectangular light",
                Optional = true
            },
                ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Number()
            {
                Name = "Width",
                NickName = "W",
                Description = "Width dimension of the rectangular light",
                Optional = true
            },ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Enabled",
                NickName = "E",
                Description = "Defines if the light is turned on (True) or off (False)",
                Optional = true
            }, ZuiComponent.ParamRelevance.Secondary),
            new ParamDefinition(new Param_Colour
            {
                Name = "Colour",
                NickName = "C",
                Description = "Diffuse color",
                Optional = true
            }, ZuiComponent.ParamRelevance.Secondary),
                new ParamDefinition(new Param_Number
                {
                    Name = "Intensity",
                    NickName = "I",
                    Description = "Light intensity\r\n[0.0..∞)",
                    Optional = true
                }, ZuiComponent.ParamRelevance.Secondary),
                new ParamDefinition(new Param_Number()
                {
                    Name = "Shadow Intensity",
                    NickName = "Si",
                    Description = "Shadow intensity\r\n[0.0..1.0]",
                    Optional = true
                }, ZuiComponent.ParamRelevance.Secondary),
                new ParamDefinition(new Param_Integer()
                {
                    Name = "Falloff",
                    NickName = "F",
                    Description = "Falloff: \r\n" +
                                  string.Format("{0:D}) Constant\r\n", Rhino.Geometry.Light.Attenuation.Constant) +
                                  string.Format("{0:D}) Linear\r\n", Rhino.Geometry.Light.Attenuation.Linear) +
                                  string.Format("{0:D}) Inverse Squared\r\n", Rhino.Geometry.Light.Attenuation.InverseSquared),
                    Optional = true
                }, ZuiComponent.ParamRelevance.Secondary)

        };

        /// <summary>
        /// Outputs are written by position in SolveInstance, so this order must match the order of
        /// the TrySetData calls.
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_Light
            {
                Name = "Rectangular Light",
                NickName = "Rl" ,
                Description = "The Rhino rectangular light"
            },
                ZuiComponent.ParamRelevance.Binding),
            new ParamDefinition(new Param_Plane
            {
                Name = "Plane",
                NickName = "P",
                Description = "The plane of the rectangular light"
            }, ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = "Length",
                NickName = "L",
                Description = "Length dimension of the rectangular light"
            }, ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Number
            {
                Name = "Width",
                NickName = "W",
                Description = "Width dimension of the rectangular light"
            }, ZuiComponent.ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
            {
                Name = "Enabled",
                NickName = "E",
                Description = "Defines if the light is turned on (True) or off (False)"
            }, ZuiComponent.ParamRelevance.Secondary),
            new ParamDefinition(new Param_Colour
            {
                Name = "Colour",
                NickName = "C",
                Description = "Diffuse color"
            }, ZuiComponent.ParamRelevance.Secondary),
            new ParamDefinition(new Param_Number
                {
                    Name = "Intensity",
                    NickName = "I",
                    Description = "Light intensity\r\n[0.0..∞)"
                }, ZuiComponent.ParamRelevance.Secondary),
                new ParamDefinition(new Param_Number()
                {
                    Name = "Shadow Intensity",
                    NickName = "Si",
                    Description = "Shadow intensity\r\n[0.0..1.0]"
                }, ZuiComponent.ParamRelevance.Secondary),
                new ParamDefinition(new Param_Integer()
                {
                    Name = "Falloff",
                    NickName = "F",
                    Description = "Falloff: \r\n" +
                                  string.Format("{0:D}) Constant\r\n", Rhino.Geometry.Light.Attenuation.Constant) +
                                  string.Format("{0:D}) Linear\r\n", Rhino.Geometry.Light.Attenuation.Linear) +
                                  string.Format("{0:D}) Inverse Squared\r\n", Rhino.Geometry.Light.Attenuation.InverseSquared)
                }, ZuiComponent.ParamRelevance.Secondary)
        };

        #endregion

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
        /// <summary>
        /// Grasshopper uses this GUID to match saved definitions to the component, so changing it
        /// detaches existing instances.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{298400c0-3d17-4483-9a97-4bb93515caa1}");
        protected override Bitmap Icon => Properties.Resources.RectangularLight_24x24;

        public Component_RectangularLight()
            : base("Rectangular Light", "Rectangular Light", "Rectangular Light", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory) { }

        protected override ZuiComponent.ParamDefinition[] Inputs => inputs;
        protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Resolves every light property from the inputs or fallbacks, clamps the numeric ones,
        /// validates the falloff, then publishes the light and its properties.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {

            #region Input

            // Shared cursor into the inputs array; each read below advances it by one.
            int inputIndex = 0;

            // A failed read ends the solve with no outputs. Properties are read as nullable values
            // so later code can tell an unconnected input from a supplied one.
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out GH_Light light)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out Plane? plane)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? length)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? width)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? enabled)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out Color? colour)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? intensity)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? shadowIntensity)) { return; }
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out Light.Attenuation? falloff)) { return; }

            // With no light and no overrides there is nothing to build, so the component produces
            // no output.
            if (light == null && !plane.HasValue && !length.HasValue && !width.HasValue && !enabled.HasValue && !colour.HasValue && !intensity.HasValue && !shadowIntensity.HasValue && !falloff.HasValue)
                return;
          

            Plane lightPlane = default(Plane);
            // A fresh light is always created, so downstream edits never alter the incoming light
            // object.
            GH_Light m_light = new GH_Light(new Light() { LightStyle = LightStyle.WorldRectangular});

            // Location priority: plane origin, then the incoming light's location, then the world
            // origin.
            m_light.Value.Location = plane.HasValue ? plane.Value.Origin : light?.Value?.Location ?? Point3d.Origin;
            // Direction priority: plane normal, then the incoming light's direction, then a vector
            // of length 10 pointing down the world Z axis.
            m_light.Value.Direction = plane.HasValue ? plane.Value.Normal : light?.Value?.Direction ?? -10 * Vector3d.ZAxis;
           

            // Make sure all inputs have data
            lightPlane = plane ?? new Plane(m_light.Value.Location, m_light.Value.Direction);
          
            // A plane built from a point and a normal has an arbitrary in-plane X axis, so when an
            // existing light supplies the orientation, the plane is spun about its normal until X
            // lines up with that light's perpendicular direction.
            if (light != null && !plane.HasValue)
            {

                // The perpendicular direction is expressed in plane coordinates (x, y). Passing
                // them to Atan2 in swapped order gives π/2 minus the usual angle, so rotating by
                // -angle + π/2 rotates by the true angle. Example: a direction along the plane's Y
                // axis gives (0, 1), Atan2 returns 0, and the plane turns by π/2 so X lands on the
                // old Y.
                lightPlane.ClosestParameter(lightPlane.Origin + light.Value.PerpendicularDirection, out double x, out double y);
                var angle = Math.Atan2(x, y);
                lightPlane.Rotate(-angle + Math.PI / 2.0, lightPlane.ZAxis, lightPlane.Origin);

            }

            // Length lies along the plane X axis and width along the negative Y axis. Fallbacks
            // use the magnitude of the old vectors, so the new plane supplies their direction.
            m_light.Value.Length = lightPlane.XAxis * (length ?? light?.Value?.Length.Length ?? 1.0);
            m_light.Value.Width = -lightPlane.YAxis * (width ?? light?.Value?.Width.Length ?? 1.0);
            m_light.Value.IsEnabled = enabled ?? light?.Value?.IsEnabled ?? true;
            m_light.Value.Diffuse = colour ?? light?.Value?.Diffuse ?? Color.White;
            // The falloff is assigned here so the intensity scaling below can test it. It is
            // assigned again with the same expression before validation.
            m_light.Value.AttenuationType = falloff ?? light?.Value?.AttenuationType ?? default(Light.Attenuation);

            // Set limits to inputs
            if (intensity.HasValue)
            {
                // Negative intensities become 0, and there is no upper bound in practice.
                intensity = Rhino.RhinoMath.Clamp(intensity.Value, 0, Double.MaxValue);
            }

            // When the attenuation value is greater than zero, a supplied intensity is stored 1000
            // times larger, and the intensity output divides it back. Example: input 2 is stored
            // as 2000 and reported as 2. A null intensity stays null, and the fallback below uses
            // the incoming light's stored value unscaled.
            intensity *= m_light.Value.AttenuationType > 0 ? 1000 : 1;

            m_light.Value.Intensity = intensity ?? light?.Value?.Intensity ?? 1.0;

            if (shadowIntensity.HasValue)
            {
                // Shadow intensity is kept within [0, 1], matching the range stated in the input
                // description.
                shadowIntensity = Rhino.RhinoMath.Clamp(shadowIntensity.Value, 0, 1);
            }
            m_light.Value.ShadowIntensity = shadowIntensity ?? light?.Value?.ShadowIntensity ?? 1.0;
            m_light.Value.AttenuationType = falloff ?? light?.Value?.AttenuationType ?? default(Light.Attenuation);
            // The falloff input is a plain integer, so values that name no attenuation member are
            // rejected here. In that case no outputs are set.
            if (!Enum.IsDefined(typeof(Light.Attenuation), m_light.Value.AttenuationType))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{(int)m_light.Value.AttenuationType}' is not a valid falloff value");
                return;
            }
            #endregion

            #region Output

            // Outputs are written in the same order as the outputs array, using a running index.
            int outputIndex = 0;
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => lightPlane);
            // Length and width are reported as vector magnitudes, so a negative length or width
            // input reverses the vector but is reported as a positive number.
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.Length.Length);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.Width.Length);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.IsEnabled);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.Diffuse);
            // Undoes the ×1000 storage scaling under the same attenuation test, so the reported
            // intensity matches the scale users type in.
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.Intensity / (m_light.Value.AttenuationType > 0 ? 1000 : 1));
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.ShadowIntensity);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => m_light.Value.AttenuationType);

            #endregion
        }
    }
}
