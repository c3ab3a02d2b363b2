/*
 * Grasshopper component that splits one model object into a list of model objects by calling its
 * Explode method. A Recursive flag is passed to Explode and shown as the component message before
 * each solve. The flag is toggled from the context menu, stored by Write and restored by Read.
 * When exploding yields nothing and the object reports a validity problem, an error naming the
 * input's path and item index is added, but an empty list is still output.
 */
using System;
using System.Drawing;
using System.Linq;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;

namespace IOComponents.Rhinoceros.Objects
{
	public class Component_ExplodeModelObject : ZuiComponent
	{
		public override GH_Exposure Exposure => GH_Exposure.secondary;
		public override Guid ComponentGuid => new Guid("{f0574152-cab4-49e4-8b48-f02326970625}");
		protected override Bitmap Icon => BitmapExtension.LoadSVG("ExplodeBlockInstance");

		public Component_ExplodeModelObject()
		: base("Explode Object", "Explode", "Explode Object", ModuleOptions.ComponentsCategory, ModuleOptions.ModelSubcategory)
		{
		}

		/// <summary>
		/// Defaults to false. Read only overwrites it when the key is found, so a document without
		/// a Recursive entry keeps non-recursive explosion.
		/// </summary>
		public bool Recursive { get; set; } = false;

		private static readonly ZuiComponent.ParamDefinition[] inputs =
	  {
		new ZuiComponent.ParamDefinition(new Param_ModelObject { Name = "Object", NickName = "O", Description = "Model object to explode" })
	  };
		protected override ZuiComponent.ParamDefinition[] Inputs => inputs;
		private static readonly ZuiComponent.ParamDefinition[] outputs =
	  {
		new ZuiComponent.ParamDefinition(new Param_ModelObject { Name = "Objects", NickName = "O", Description = "Exploded model objects", Access = GH_ParamAccess.list })
	  };
		protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

		protected override void BeforeSolveInstance()
		{
			base.BeforeSolveInstance();
			// Message is cleared in the other branch so that switching the mode off also removes
			// the old label.
			if (Recursive)
			{
				Message = "Recursive";
			}
			else
			{
				Message = string.Empty;
			}
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var i = 0;
			// Solving stops without output when the input is missing or null. The running index
			// keeps each lookup matched to the order of the inputs array.
			if (!TryGetData<ModelObject>(DA, inputs[i++].Param.Name, out var element) || element is null) return;
			// A null result from Explode becomes an empty list, so the count check and the output
			// below need no null handling.
			var objects = (element.Explode(Recursive) ?? Array.Empty<ModelObject>()).ToList();

			if (objects.Count is 0)
			{
				var reason = element.IsValidWhyNot;
				// The reason is reported only when it is not empty. The message shows the target
				// path with the item index appended and trims surrounding spaces and line breaks
				// from the reason.
				if (reason != null && reason is not "")
					AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Failed to explode object at {{{DA.ParameterTargetPath(0).AppendElement(DA.ParameterTargetIndex(0))}}}\r\nInvalid {reason.Trim(' ', '\r', '\n')}");
			}

			var j = 0;
			// The list is set even when it is empty.
			TrySetDataList(DA, outputs[j++].Param.Name, () => objects);
		}

		public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
		{
			base.AppendAdditionalMenuItems(menu);
			GH_DocumentObject.Menu_AppendSeparator(menu);
			GH_DocumentObject.Menu_AppendItem(menu, "Recursive", RecursiveModeClick, null, true, Recursive).ToolTipText = "Explode an object recursively until actual geometry is found.";
		}

		private void RecursiveModeClick(object sender, System.EventArgs e)
		{
			// The undo record is taken before the flag flips, so undo restores the previous mode.
			// ExpireSolution(true) then recomputes with the new setting.
			RecordUndoEvent("Recursive mode Changed");
			Recursive = !Recursive;
			ExpireSolution(true);
		}

		public override bool Read(GH_IO.Serialization.GH_IReader reader)
		{
			var recursive = false;
			// When the key is absent, the current value stays unchanged.
			if (reader.TryGetBoolean("Recursive", ref recursive))
			{
				Recursive = recursive;
			}
			return base.Read(reader);
		}

		public override bool Write(GH_IO.Serialization.GH_IWriter writer)
		{
			writer.SetBoolean("Recursive", Recursive);
			return base.Write(writer);
		}
	}
}
