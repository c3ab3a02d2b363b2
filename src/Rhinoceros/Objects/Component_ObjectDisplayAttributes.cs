/*
 * Grasshopper component that composes or splits object display attributes: colour, display mode
 * and isocurve density. It starts from an incoming display value, or from default attributes when
 * there is none, and overrides whichever of the three parts were supplied. It then outputs the
 * combined value and each part separately. Inputs and outputs line up one for one and are read and
 * written with running indexes.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;

namespace IOComponents.Rhinoceros.Objects
{
	public class Component_ObjectDisplayAttributes : ZuiComponent
	{
		public override GH_Exposure Exposure => GH_Exposure.secondary;
		public override Guid ComponentGuid => new Guid("{e843424b-2b2e-4a3f-8528-18e3c188a474}");
		protected override System.Drawing.Bitmap Icon => _icon24x24;
		/// <summary>
		/// Loaded once for the type and shared by every instance through the Icon property.
		/// </summary>
		private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DisplayAttribute");
		public Component_ObjectDisplayAttributes() : base("Display Attributes", "Display", "Object display attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectDisplayAttributes) { }

		private static readonly ParamDefinition[] inputs =
		{
			new(new Param_ObjectDisplay { Name = "Display", NickName = "Ds", Description = "Object Display Attributes", Optional=true }),
			new(new Param_ObjectDisplayColor { Name = "Display Colour", NickName = "Dc", Description = "Object Display Colour", Optional=true }, ParamRelevance.Primary),
			new(new Param_ObjectDisplayMode { Name = "Display Mode", NickName = "Dm", Description = "Object Display Mode", Optional=true }, ParamRelevance.Primary),
			new(new Param_Integer { Name = "Isocurve Density", NickName = "Id", Description = "Isocurve Density. A negative value will disable the isocurve display.", Optional=true }, ParamRelevance.Secondary)
		};
		protected override ParamDefinition[] Inputs => inputs;
		private static readonly ParamDefinition[] outputs =
		{
			new(new Param_ObjectDisplay {   Name = "Display",          NickName = "Ds",  Description = "Object Display Attributes" }),
			new(new Param_ObjectDisplayColor { Name = "Display Colour",   NickName = "Dc",  Description = "Object Display Colour" }, ParamRelevance.Primary),
			new(new Param_ObjectDisplayMode {  Name = "Display Mode",     NickName = "Dm",  Description = "Object Display Mode" }, ParamRelevance.Primary),
			new(new Param_Integer {  Name = "Isocurve Density", NickName = "Id",  Description = "Isocurve Density. A negative value will disable the isocurve display.", Optional=true }, ParamRelevance.Secondary)
		};
		protected override ParamDefinition[] Outputs => outputs;

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var i = 0;
			// Only a failed read of the first input ends the solve. A missing Display value leaves
			// display null, which falls back to default attributes below.
			if (!TryGetData<ObjectDisplay>(DA, inputs[i++].Param.Name, out var display)) return;
			TryGetData<ObjectDisplayColor>(DA, inputs[i++].Param.Name, out var displayColour);
			TryGetData<ModelDisplayMode>(DA, inputs[i++].Param.Name, out var displayMode);
			// Reading into a nullable int lets an unset input be told apart from an explicit 0.
			TryGetData<int>(DA, inputs[i++].Param.Name, out int? isocurveDensity);

			// When display is null, attr starts from the default value of its type.
			var attr = display?.ToAttributes() ?? default;
			// The colour input is cast explicitly to ObjectDisplayColor.Value to match the type of
			// the Color field.
			if (displayColour is { }) { attr.Color = (ObjectDisplayColor.Value)displayColour; }
			if (displayMode is { }) { attr.Mode = displayMode; }
			// Any integer is stored as given, including negatives. For example, -1 becomes
			// WireDensity -1, which per the parameter description turns off isocurve display.
			if (isocurveDensity is { } id) { attr.WireDensity = id; }

			{
				// Each part is read back from attr, so an overridden value shows on both the
				// combined output and its own output. The order follows the outputs array.
				var o = 0;
				TrySetData(DA, outputs[o++].Param.Name, () => attr);
				TrySetData(DA, outputs[o++].Param.Name, () => attr.Color);
				TrySetData(DA, outputs[o++].Param.Name, () => attr.Mode);
				TrySetData(DA, outputs[o++].Param.Name, () => attr.WireDensity);
			}
		}
	}
}
