/*
 * Builds a Rhino world spotlight from optional inputs, or edits a copy of an incoming light, and
 * outputs both the light and its individual properties. SolveInstance reads the inputs in the
 * order of the static input array. Each property then takes the first value found among the direct
 * input, the incoming light and a fixed default. The result is written to the outputs in the order
 * of the static output array. The two arrays list the same properties in the same order, so a
 * light's values can be passed out and fed back in.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using IOComponents;
using Rhino;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Render
{
	public class Component_Spotlight : ZuiComponent
	{
		/// <summary>
		/// Input definitions. SolveInstance reads these by position through a running index, so
		/// reordering, inserting or removing an entry also changes which value each read receives.
		/// Every entry is optional, so any property can fall back to the incoming light or a
		/// default.
		/// </summary>
		private static readonly ParamDefinition[] inputs = new ParamDefinition[]
		{
			new ParamDefinition(new Param_Light()
			{
				Name = "Spotlight",
				NickName = "S",
				Description = "The Rhino spotlight",
				Optional = true
			}, ParamRelevance.Binding),
			new ParamDefinition(new Param_Point()
			{
				Name = "Location",
				NickName = "L",
				Description = "Location of the spotlight",
				Optional = true
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Point()
			{
				Name = "Target",
				NickName = "T",
				Description = "Location of the spotlight target",
				Optional = true
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Boolean()
			{
				Name = "Enabled",
				NickName = "E",
				Description = "Defines if the light is turned on (True) or off (False)",
				Optional = true
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Colour()
			{
				Name = "Colour",
				NickName = "C",
				Description = "Diffuse color",
				Optional = true
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Intensity",
				NickName = "I",
				Description = "Light intensity\r\n[0.0..∞)",
				Optional = true
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Shadow Intensity",
				NickName = "Si",
				Description = "Shadow intensity\r\n[0.0..1.0]",
				Optional = true
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Spotlight Hardness",
				NickName = "H",
				Description = "Spotlight hardness\r\n[0.0..1.0]",
				Optional = true
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Spotlight Angle",
				NickName = "A",
				Description = "Spotlight angle\r\n[0..π/2.0] or [0°..90°]",
				Optional = true,
				AngleParameter = true,
				UseDegrees = true
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Integer()
			{
				Name = "Falloff",
				NickName = "F",
				Description = string.Concat(new string[]
				{
					"Falloff: \r\n",
					string.Format("{0:D}) Constant\r\n", Rhino.Geometry.Light.Attenuation.Constant),
					string.Format("{0:D}) Linear\r\n", Rhino.Geometry.Light.Attenuation.Linear),
					string.Format("{0:D}) Inverse Squared\r\n", Rhino.Geometry.Light.Attenuation.InverseSquared)
				}),
				Optional = true
			}, ParamRelevance.Secondary)
		};

		/// <summary>
		/// Output definitions, mirroring the inputs one for one. SolveInstance writes them by
		/// position, so their order must match the sequence of TrySetData calls.
		/// </summary>
		private static readonly ParamDefinition[] outputs = new ParamDefinition[]
		{
			new ParamDefinition(new Param_Light()
			{
				Name = "Spotlight",
				NickName = "S",
				Description = "The Rhino spotlight"
			}, ParamRelevance.Binding),
			new ParamDefinition(new Param_Point()
			{
				Name = "Location",
				NickName = "L",
				Description = "Location of the spotlight"
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Point()
			{
				Name = "Target",
				NickName = "T",
				Description = "Location of the spotlight target"
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Boolean()
			{
				Name = "Enabled",
				NickName = "E",
				Description = "Defines if the light is turned on (True) or off (False)"
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Colour()
			{
				Name = "Colour",
				NickName = "C",
				Description = "Diffuse color"
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Intensity",
				NickName = "I",
				Description = "Light intensity\r\n[0.0..∞)"
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Shadow Intensity",
				NickName = "Si",
				Description = "Shadow intensity\r\n[0.0..1.0]"
			}, ParamRelevance.Secondary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Spotlight Hardness",
				NickName = "H",
				Description = "Spotlight hardness\r\n[0.0..1.0]"
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Number()
			{
				Name = "Spotlight Angle",
				NickName = "A",
				Description = "Spotlight angle\r\n[0..π/2.0] or [0°..90°]",
				AngleParameter = true,
				UseDegrees = true
			}, ParamRelevance.Primary),
			new ParamDefinition(new Param_Integer
			{
				Name = "Falloff",
				NickName = "F",
				Description = string.Concat(new string[]
				{
					"Falloff: \r\n",
					string.Format("{0:D}) Constant\r\n", Rhino.Geometry.Light.Attenuation.Constant),
					string.Format("{0:D}) Linear\r\n", Rhino.Geometry.Light.Attenuation.Linear),
					string.Format("{0:D}) Inverse Squared\r\n", Rhino.Geometry.Light.Attenuation.InverseSquared)
				})
			}, ParamRelevance.Secondary)
		};

		public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

		/// <summary>
		/// Grasshopper identifies the component in saved definitions by this id, so changing it
		/// stops existing documents from finding it.
		/// </summary>
		public override Guid ComponentGuid => new Guid("{d0d871b2-d974-4f35-9d31-d584cf2e7493}");

		protected override System.Drawing.Bitmap Icon => Properties.Resources.SpotLight_24x24;

		/// <summary>
		/// Registers the component under the scene subcategory of the module's components category.
		/// </summary>
		public Component_Spotlight()
		  : base("Spotlight", "Spotlight", "Spotlight", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
		{
		}

		protected override ParamDefinition[] Inputs => Component_Spotlight.inputs;

		protected override ParamDefinition[] Outputs => Component_Spotlight.outputs;

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			// Shared cursor into the input array; each read advances it, so the reads below must
			// stay in array order.
			int index = 0;
			GH_Light light;
			// Whenever a read reports failure, the method returns at once and no output is set for
			// this solution.
			if (!this.TryGetData<GH_Light>(DA, Component_Spotlight.inputs[index++].Param.Name, out light))
				return;
			Point3d? location;
			if (!this.TryGetData<Point3d>(DA, Component_Spotlight.inputs[index++].Param.Name, out location))
				return;
			Point3d? target;
			if (!this.TryGetData<Point3d>(DA, Component_Spotlight.inputs[index++].Param.Name, out target))
				return;
			bool? enabled;
			if (!this.TryGetData<bool>(DA, Component_Spotlight.inputs[index++].Param.Name, out enabled))
				return;
			Color? colour;
			if (!this.TryGetData<Color>(DA, Component_Spotlight.inputs[index++].Param.Name, out colour))
				return;
			double? intensity;
			if (!this.TryGetData<double>(DA, Component_Spotlight.inputs[index++].Param.Name, out intensity))
				return;
			double? shadowIntensity;
			if (!this.TryGetData<double>(DA, Component_Spotlight.inputs[index++].Param.Name, out shadowIntensity))
				return;
			double? hotSpot;
			if (!this.TryGetData<double>(DA, Component_Spotlight.inputs[index++].Param.Name, out hotSpot))
				return;
			double? spotAngle;
			if (!this.TryGetData<double>(DA, Component_Spotlight.inputs[index++].Param.Name, out spotAngle))
				return;
			Rhino.Geometry.Light.Attenuation? falloff;
			if (!this.TryGetData<Rhino.Geometry.Light.Attenuation>(DA, Component_Spotlight.inputs[index++].Param.Name, out falloff))
				return;
			// With no light and no property given at all, nothing is built and all outputs stay
			// empty.
			if (light == null && !location.HasValue && !target.HasValue && !enabled.HasValue && (!colour.HasValue && !intensity.HasValue) && (!shadowIntensity.HasValue && !hotSpot.HasValue && (!spotAngle.HasValue && !falloff.HasValue)))
				return;
			// The flag comes from the component's live input parameter rather than the static
			// definition. A value entered in degrees is therefore converted before clamping and
			// storing, for example 30 becomes about 0.5236 radians.
			if (spotAngle.HasValue && ((Param_Number)this.Params.Input[this.Params.IndexOfInputParam("Spotlight Angle")]).UseDegrees)
				spotAngle = RhinoMath.ToRadians(spotAngle.Value);
			// Without an explicit target, the incoming light's aim point is rebuilt from its
			// location plus its direction. If a new location is also given, the light is re-aimed
			// at that same point. Example: a light at (0,0,10) with direction (0,0,-10) and a new
			// location (5,0,10) gives target (0,0,0) and direction (-5,0,-10). If the light holds
			// no value, the sum is null and the target stays unset.
			if (light != null && !target.HasValue)
			{
				Point3d? lightLocation = light.Value?.Location;
				Vector3d? lightDirection = light.Value?.Direction;
				target = lightLocation + lightDirection;
			}
			// A fresh light is always created, so the incoming light object is read but never
			// changed.
			GH_Light spotlight = new GH_Light(new Rhino.Geometry.Light());
			spotlight.Value.LightStyle = LightStyle.WorldSpot;
			spotlight.Value.Location = location ?? light?.Value?.Location ?? Point3d.Origin;
			// A direction is computed whenever a target is known. Otherwise the given light's
			// direction is kept, or a straight-down vector of length 10 is used.
			if (target.HasValue)
				spotlight.Value.Direction = target.Value - spotlight.Value.Location;
			else if (light?.Value != null)
				spotlight.Value.Direction = light.Value.Direction;
			else
				spotlight.Value.Direction = -Vector3d.ZAxis * 10.0;
			spotlight.Value.IsEnabled = enabled ?? light?.Value?.IsEnabled ?? true;
			spotlight.Value.Diffuse = colour ?? light?.Value?.Diffuse ?? Color.White;
			spotlight.Value.AttenuationType = falloff ?? light?.Value?.AttenuationType ?? default(Rhino.Geometry.Light.Attenuation);
			if (intensity.HasValue)
				intensity = RhinoMath.Clamp(intensity.Value, 0.0, double.MaxValue);
			double intensityScale = spotlight.Value.AttenuationType > Rhino.Geometry.Light.Attenuation.Constant ? 1000.0 : 1.0;
			// Attenuation types ordered above Constant store the intensity scaled by 1000, and the
			// output divides by the same factor. Example: Linear falloff with input 2 stores 2000
			// and reports 2. The scale is chosen from the falloff set just above. A value taken
			// from the incoming light is used unscaled.
			spotlight.Value.Intensity = intensity * intensityScale ?? light?.Value?.Intensity ?? 1.0;
			if (shadowIntensity.HasValue)
				shadowIntensity = RhinoMath.Clamp(shadowIntensity.Value, 0.0, 1.0);
			spotlight.Value.ShadowIntensity = shadowIntensity ?? light?.Value?.ShadowIntensity ?? 1.0;
			if (hotSpot.HasValue)
				hotSpot = RhinoMath.Clamp(hotSpot.Value, 0.0, 1.0);
			spotlight.Value.HotSpot = hotSpot ?? light?.Value?.HotSpot ?? 0.5;
			// Clamps to the same upper bound the angle description lists. Because the degree
			// conversion ran first, this bound is always in radians.
			if (spotAngle.HasValue)
				spotAngle = RhinoMath.Clamp(spotAngle.Value, 0.0, 1.5707963267948966);
			// The default cone angle is 45 degrees, stored in radians.
			spotlight.Value.SpotAngleRadians = spotAngle ?? light?.Value?.SpotAngleRadians ?? RhinoMath.ToRadians(45.0);
			spotlight.Value.AttenuationType = falloff ?? light?.Value?.AttenuationType ?? default(Rhino.Geometry.Light.Attenuation);
			// An integer input that matches no Attenuation member can still reach this point. In
			// that case a warning names the number, and the method returns before any output is
			// written.
			if (!Enum.IsDefined(typeof(Rhino.Geometry.Light.Attenuation), spotlight.Value.AttenuationType))
			{
				string message = "'{0}' is not a valid falloff value";
				this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, string.Format(message, (int)spotlight.Value.AttenuationType));
				return;
			}
			// Second positional cursor, over the output array; each call below must stay in the
			// same order as that array.
			int outIndex = 0;
			this.TrySetData<GH_Light>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight);
			this.TrySetData<Point3d>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.Location);
			// The target is reported as location plus direction, so for a light built from a
			// target point the same point comes back out.
			this.TrySetData<Point3d>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.Location + spotlight.Value.Direction);
			this.TrySetData<bool>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.IsEnabled);
			this.TrySetData<Color>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.Diffuse);
			// Undoes the 1000 scale applied on input, so the reported intensity is in the same
			// units the user supplied.
			this.TrySetData<double>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.Intensity / (spotlight.Value.AttenuationType > Rhino.Geometry.Light.Attenuation.Constant ? 1000.0 : 1.0));
			this.TrySetData<double>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.ShadowIntensity);
			this.TrySetData<double>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.HotSpot);
			// Degree display depends on the live output parameter's own flag, separately from the
			// input's flag, so input and output can use different angle units.
			this.TrySetData<double>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => ((Param_Number)this.Params.Output[this.Params.IndexOfOutputParam("Spotlight Angle")]).UseDegrees ? RhinoMath.ToDegrees(spotlight.Value.SpotAngleRadians) : spotlight.Value.SpotAngleRadians);
			this.TrySetData<Rhino.Geometry.Light.Attenuation>(DA, Component_Spotlight.outputs[outIndex++].Param.Name, () => spotlight.Value.AttenuationType);
		}
	}
}
