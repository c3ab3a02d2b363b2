/*
 * Grasshopper component that builds a new model object from geometry and attributes, or modifies
 * an existing one, and then splits the result back into its parts. SolveInstance reads inputs in
 * the order of the inputs array, using a running index. When any attribute input has a value, the
 * existing object's attributes (or a fresh set) are overwritten field by field with the supplied
 * values. The result is then converted back into a model object. Each output is taken from the
 * resulting object, and the Object output is null when neither an object nor geometry was given.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;

namespace IOComponents.Rhinoceros.Objects
{
	public class Component_ModelObject : ZuiComponent
	{
		public override Guid ComponentGuid => new Guid("{d7071c97-bc7f-4966-beba-b7110064eebf}");
		protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("GeometryAttribute");

		public override GH_Exposure Exposure => GH_Exposure.primary;

		public Component_ModelObject()
			: base("Model Object", "Object", "Model Object", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectsSubcategory)
		{ }

		/// <summary>
		/// SolveInstance reads values in the order of this array, so inserting or moving an entry
		/// shifts every later read. Object is the Binding parameter, the rest are Primary, and
		/// Geometry is hidden.
		/// </summary>
		private static readonly ParamDefinition[] inputs =
		{
			new(new Param_ModelObject { Name = "Object", NickName = "O", Description = "Model Object", Optional = true }, ParamRelevance.Binding),
			new(new Param_Geometry { Name = "Geometry", NickName = "G", Description = "Geometry", Optional=true, Hidden=true }, ParamRelevance.Primary),
			new(new Param_String { Name = "Name", NickName = "N", Description = "Name", Optional=true }, ParamRelevance.Primary),
			new(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Layer", Optional=true }, ParamRelevance.Primary),
			new(new Param_ObjectVisibility { Name = "Visibility", NickName = "V", Description = "Visibility", Optional=true }, ParamRelevance.Primary),
			new(new Param_ObjectDisplay { Name = "Display", NickName = "Ds", Description = "Display Attributes", Optional=true }, ParamRelevance.Primary),
			new(new Param_ObjectDrafting { Name = "Drafting", NickName = "Dr", Description = "Drafting Attributes", Optional=true }, ParamRelevance.Primary),
			new(new Param_ObjectRender { Name = "Render", NickName = "R", Description = "Render Attributes", Optional=true }, ParamRelevance.Primary)
		};
		protected override ParamDefinition[] Inputs => inputs;
		/// <summary>
		/// Outputs mirror the inputs one for one and are written in this order by SolveInstance.
		/// </summary>
		private static readonly ParamDefinition[] outputs =
		{
			new(new Param_ModelObject { Name = "Object", NickName = "O", Description = "Model Object" }, ParamRelevance.Binding),
			new(new Param_Geometry { Name = "Geometry", NickName = "G", Description = "Geometry", Hidden=true }, ParamRelevance.Primary),
			new(new Param_String { Name = "Name", NickName = "N", Description = "Name" }, ParamRelevance.Primary),
			new(new Param_ModelLayer { Name = "Layer", NickName = "L", Description = "Layer" }, ParamRelevance.Primary),
			new(new Param_ObjectVisibility { Name = "Visibility", NickName = "V", Description = "Visibility" }, ParamRelevance.Primary),
			new(new Param_ObjectDisplay { Name = "Display", NickName = "Ds", Description = "Display Attributes" }, ParamRelevance.Primary),
			new(new Param_ObjectDrafting { Name = "Drafting", NickName = "Dr", Description = "Drafting Attributes" }, ParamRelevance.Primary),
			new(new Param_ObjectRender { Name = "Render", NickName = "R", Description = "Render Attributes" }, ParamRelevance.Primary)
		};
		protected override ParamDefinition[] Outputs => outputs;

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var i = 0;

			// Only a failed read of the Object input ends the solve. The results of the later
			// reads are ignored, so their variables are only tested for null below.
			if (!TryGetData<ModelObject>(DA, inputs[i++].Param.Name, out var obj)) return;
			TryGetData<IGH_GeometricGoo>(DA, inputs[i++].Param.Name, out var geometry);
			TryGetData<string>(DA, inputs[i++].Param.Name, out var name);
			TryGetData<ModelLayer>(DA, inputs[i++].Param.Name, out var layer);
			TryGetData<ObjectVisibility>(DA, inputs[i++].Param.Name, out var visibility);
			TryGetData<ObjectDisplay>(DA, inputs[i++].Param.Name, out var display);
			TryGetData<ObjectDrafting>(DA, inputs[i++].Param.Name, out var drafting);
			TryGetData<ObjectRender>(DA, inputs[i++].Param.Name, out var render);

			try
			{
				// The object counts as valid only when there is something to describe: an existing
				// object or new geometry.
				var valid = obj is not null || geometry is not null;

				// When AnyHasValue is false, obj is output exactly as it was read.
				if (AnyHasValue(geometry, name, layer, visibility, display, drafting, render))
				{
					// This is only a warning, so the attributes are still built and output.
					if (!valid)
						AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Assign a shape to the 'Geometry' input to create a new object,\r\nor use the 'Object' input to modify an existing one.");

					// Blank or whitespace names skip validation. A non-blank invalid name stops
					// the solve before any output is set.
					if (!string.IsNullOrWhiteSpace(name) && !Rhino.DocObjects.ModelComponent.IsValidComponentName(name))
					{
						AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid object name.");
						return;
					}

					// Starting from the existing object's attributes keeps every field not
					// supplied here. Without an object, a new attribute set is used.
					var attr = obj?.ToAttributes() ?? new ModelObject.Attributes();
					// Only null is skipped, so an empty or whitespace name that passed the check
					// above still replaces the existing name.
					if (name != null) { attr.Name = name; }
					if (geometry is not null) { attr.Geometry = geometry; }
					if (layer is not null) { attr.Layer = layer; }
					if (visibility is not null) { attr.Visibility = visibility; }
					if (display is not null) { attr.Display = display; }
					if (drafting is not null) { attr.Drafting = drafting; }
					if (render is not null) { attr.Render = render; }

					// The rebuilt data is cast with as, so a result that is not a ModelObject
					// becomes null, and the outputs below then receive null.
					obj = attr.ToModelData() as ModelObject;
				}

				var j = 0;
				// When the object is not valid, the Object output gets null even if one was built.
				// The other outputs still read from obj with null-conditional access, and the
				// null-forgiving operators only silence nullable warnings.
				TrySetData(DA, outputs[j++].Param.Name, () => valid ? obj : null!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Geometry!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Name!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Layer!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Visibility!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Display!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Drafting!);
				TrySetData(DA, outputs[j++].Param.Name, () => obj?.Render!);
			}
			catch (Exception ex)
			{
				// Any exception thrown while building the object or setting outputs becomes an
				// error message on the component.
				AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
			}
		}
	}
}
