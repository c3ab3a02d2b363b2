/*
 * Builds or edits a Rhino render sun in manual mode from optional enabled, intensity, azimuth,
 * altitude and North inputs. Input and output parameters are defined once in static arrays, and
 * SolveInstance reads and writes them by position in those arrays. If none of the editing inputs
 * has a value, the incoming sun is passed through unchanged. Otherwise the angles are normalized
 * to degrees and validated, then applied over the incoming sun's attributes or over fresh ones.
 * The result is split back into its parts, with angles in whatever unit each output parameter
 * currently uses.
 */
using System;
using System.Drawing;
using IOComponents.Properties;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Rhino;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_SunManual : ZuiComponent
    {
        #region Private fields

        /// <summary>
        /// Shared by every instance and filled by the static constructor. SolveInstance reads
        /// inputs in array order, so the order here and the order of reads there must stay aligned.
        /// </summary>
        private static readonly ParamDefinition[] inputs;
        private static readonly ParamDefinition[] outputs;

        #endregion

        #region Public properties

        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.octonary | GH_Exposure.obscure; }
        }
        public override Guid ComponentGuid
        {
            get { return new Guid("{ebf48843-1ae3-43e0-bdd3-1ae99d723b73}"); }
        }

        #endregion

        #region Protected properties

        protected override Bitmap Icon
        {
            get { return Resources.SunLight_Manual_24x24; }
        }
        protected override ParamDefinition[] Inputs
        {
            get { return inputs; }
        }
        protected override ParamDefinition[] Outputs
        {
            get { return outputs; }
        }

        #endregion

        #region Construction & Destruction

        public Component_SunManual()
            : base("Sun (Manual Control)", "Sun", "Sun from North angle, azimuth, and altitude values.", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
        {
        }

        /// <summary>
        /// Both arrays list Sun first, then Enabled, Intensity, Azimuth, Altitude and North. Inputs
        /// are all optional, so the component can create a sun from nothing or edit an existing
        /// one.
        /// </summary>
        static Component_SunManual()
        {
            var list = new ParamDefinition[]
            {
                new ParamDefinition(new Param_ModelContent() { Name = "Sun", NickName = "S", Description = "The Rhino sun", Optional = true }),
                new ParamDefinition(new Param_Boolean() { Name = "Enabled", NickName = "E", Description = "Defines if the sun is turned on (True) or off (False)", Optional = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Intensity", NickName = "I", Description = "Light intensity", Optional = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Azimuth", NickName = "Az", Description = "The Azimuth angle. Azimuth is the compass angle from North.\r\n[0..+360]", Optional = true, AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Altitude", NickName = "Al", Description = "The Altitude angle. Altitude is the angle above the ground plane.\r\n[-90..+90]", Optional = true, AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "North", NickName = "N", Description = "The angle of North. North is the angle between positive World X axis and model North, as measured on World XY plane.\r\n[0..+360]", Optional = true, AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Secondary)
            };
            inputs = list;
            outputs = new ParamDefinition[]
            {
                new ParamDefinition(new Param_ModelContent() { Name = "Sun", NickName = "S", Description = "The Rhino sun" }),
                new ParamDefinition(new Param_Boolean() { Name = "Enabled", NickName = "E", Description = "Defines if the sun is turned on (True) or off (False)" }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Intensity", NickName = "I", Description = "Light intensity" }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Azimuth", NickName = "Az", Description = "The Azimuth angle. Azimuth is the compass angle from North.\r\n[0..+360]", AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "Altitude", NickName = "Al", Description = "The Altitude angle. Altitude is the angle above the ground plane.\r\n[-90..+90]", AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Primary),
                new ParamDefinition(new Param_Number() { Name = "North", NickName = "N", Description = "The angle of North. North is the angle between positive World X axis and model North, as measured on World XY plane.\r\n[0..+360]", AngleParameter = true, UseDegrees = true }, rel: ParamRelevance.Secondary)
            };
        }

        #endregion

        #region Private functions

        /// <summary>
        /// Returns false only for NaN or an infinite value, with a message naming the tag. An
        /// absent value returns true, so unset inputs never block the solve.
        /// </summary>
        private bool CheckNumber(double? value, string tag, out string result)
        {
            if (!value.HasValue)
            {
                result = "Value is invalid.";
                return true;
            }
            if (double.IsNaN(value.Value) || double.IsInfinity(value.Value))
            {
                result = $"{tag} value is invalid";
                return false;
            }
            result = string.Empty;
            return true;
        }

        #endregion

        #region Overridden methods

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Incremented after each read, so each TryGetData call takes the next entry of the
            // inputs array in order.
            int inputIndex = 0;
            // Returning when any read fails leaves every output unset for this solve.
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out ModelRenderSun sun))
                return;
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out bool? enabled))
                return;
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? intensity))
                return;
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? azimuth))
                return;
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? altitude))
                return;
            if (!TryGetData(DA, inputs[inputIndex++].Param.Name, out double? north))
                return;

            // With no editing input set, the block is skipped and the incoming sun, possibly null,
            // flows straight to the outputs.
            if (enabled.HasValue || intensity.HasValue || azimuth.HasValue || altitude.HasValue || north.HasValue)
            {
                // The angle inputs start in degrees, but their UseDegrees flag can be switched
                // off. In that case the value arrives in radians and is converted, for example
                // pi/2 becomes 90, because the sun attributes are filled in degrees.
                if (north.HasValue && !(Params.Input[Params.IndexOfInputParam("North")] as Param_Number).UseDegrees)
                    north = RhinoMath.ToDegrees(north.Value);
                if (azimuth.HasValue && !(Params.Input[Params.IndexOfInputParam("Azimuth")] as Param_Number).UseDegrees)
                    azimuth = RhinoMath.ToDegrees(azimuth.Value);
                if (altitude.HasValue && !(Params.Input[Params.IndexOfInputParam("Altitude")] as Param_Number).UseDegrees)
                    altitude = RhinoMath.ToDegrees(altitude.Value);

                // Short-circuit evaluation stops at the first failing angle in the order North,
                // Azimuth, Altitude. So check holds that angle's message, and the later checks are
                // not run.
                if (!CheckNumber(north, "North", out string check) || !CheckNumber(azimuth, "Azimuth", out check) || !CheckNumber(altitude, "Altitude", out check))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, check);
                    return;
                }

                // Starts from the incoming sun's attributes, so fields without an input keep their
                // existing values. With no incoming sun, default attributes are used.
                var atts = sun?.ToAttributes() ?? new ModelRenderSun.Attributes();

                if (enabled.HasValue)
                    atts.Enabled = enabled;
                if (intensity.HasValue)
                    atts.Intensity = intensity;
                // Set whenever any editing input is present, even when only Enabled or Intensity
                // was given.
                atts.Manual = true;
                if (north.HasValue)
                    atts.North = north;
                if (azimuth.HasValue)
                    atts.Azimuth = azimuth;
                if (altitude.HasValue)
                    atts.Altitude = altitude;

                // If the conversion does not produce a ModelRenderSun, sun becomes null and no
                // outputs are written.
                sun = atts.ToModelData() as ModelRenderSun;
            }

            // Walks the outputs array in the same order as the lambdas below, Sun through North.
            int outputIndex = 0;
            // With no sun, every output is left empty.
            if (sun != null)
            {
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun);
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun.Enabled);
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun.Intensity);
                // Angles are held in degrees. They are converted back to radians only when the
                // output parameter's UseDegrees flag is off, for example 180 becomes pi. A null
                // angle passes through as null.
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun.Azimuth.HasValue && !(Params.Output[Params.IndexOfOutputParam("Azimuth")] as Param_Number).UseDegrees ? RhinoMath.ToRadians(sun.Azimuth.Value) : sun.Azimuth);
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun.Altitude.HasValue && !(Params.Output[Params.IndexOfOutputParam("Altitude")] as Param_Number).UseDegrees ? RhinoMath.ToRadians(sun.Altitude.Value) : sun.Altitude);
                TrySetData(DA, outputs[outputIndex++].Param.Name, () => sun.North.HasValue && !(Params.Output[Params.IndexOfOutputParam("North")] as Param_Number).UseDegrees ? RhinoMath.ToRadians(sun.North.Value) : sun.North);
            }
        }

        #endregion
    }
}
