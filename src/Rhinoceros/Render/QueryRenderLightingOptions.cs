/*
 * A Grasshopper component with no inputs that reads the current Rhino document's sun and skylight
 * and outputs each as a single model-content item. SolveInstance sets both outputs inside a
 * ModelManifest synchronized scope tied to ExpireOnModelEvent. AddModelHandlers and
 * RemoveModelHandlers attach and detach matching handlers for sun, skylight and render-content
 * change events. Each handler drops documents that IsRelevantDocument rejects and otherwise calls
 * DocumentModified. The render-content handler also drops changes outside the skylighting
 * environment.
 */
using System;

using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.Render;

using IOComponents.Rhinoceros.Query;


namespace IOComponents.Rhinoceros.Render
{
	public class QueryRenderLightingOptions : QueryContent
	{
		private static readonly ParamDefinition[] inputs = Array.Empty<ParamDefinition>();

		private static readonly ParamDefinition[] outputs = new ParamDefinition[]
		{
			new ParamDefinition(new Param_ModelContent()
			{
				Name = "Sun",
				NickName = "S",
				Description = "The Rhino sun light",
				Access = GH_ParamAccess.item
			}),
			new ParamDefinition(new Param_ModelContent()
			{
				Name = "Skylight",
				NickName = "Sk",
				Description = "The Rhino skylight",
				Access = GH_ParamAccess.item
			})
		};

		/// <inheritdoc />
		public override Guid ComponentGuid => new Guid("{9067A37E-1B6B-4F94-BCD0-B2843BB936F9}");

		/// <inheritdoc />
		public override GH_Exposure Exposure => GH_Exposure.octonary | GH_Exposure.obscure;

		/// <inheritdoc />
		protected override System.Drawing.Bitmap Icon => Properties.Resources.QueryRenderOptions_24x24;

		public QueryRenderLightingOptions()
			: base("Query Render Options", "Render", "Query a Rhino document for its render options",
				ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
		{
		}

		protected override ParamDefinition[] Inputs => inputs;

		protected override ParamDefinition[] Outputs => outputs;

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var doc = CurrentDocument;

			// Without a current document both outputs are left unset.
			if (doc is null)
				return;

			// The using declaration keeps the synchronized scope open until SolveInstance returns,
			// so both outputs are read and set inside it.
			using var _ = ModelManifest.SynchronizedScope(ExpireOnModelEvent);
			DA.SetData(0, ModelRenderSun.Attributes.From(doc));
			DA.SetData(1, ModelRenderSkylight.Attributes.From(doc));
		}

		/// <inheritdoc />
		protected override void AddModelHandlers()
		{
			// Each subscription here must have a matching unsubscription in RemoveModelHandlers,
			// or the handler stays attached to the static events after removal.
			base.AddModelHandlers();
			Sun.Changed += OnSunChanged;
			Skylight.Changed += OnSkylightChanged;
			RenderContent.ContentChanged += OnRenderEnvironmentChanged;
		}

		/// <inheritdoc />
		protected override void RemoveModelHandlers()
		{
			base.RemoveModelHandlers();
			Sun.Changed -= OnSunChanged;
			Skylight.Changed -= OnSkylightChanged;
			RenderContent.ContentChanged -= OnRenderEnvironmentChanged;
		}

		private void OnSunChanged(object sender, RenderPropertyChangedEvent e)
		{
			if (!IsRelevantDocument(e.Document))
				return;

			DocumentModified(e.Document);
		}

		private void OnSkylightChanged(object sender, RenderPropertyChangedEvent e)
		{
			if (!IsRelevantDocument(e.Document))
				return;

			DocumentModified(e.Document);
		}

		private void OnRenderEnvironmentChanged(object sender, RenderContentChangedEventArgs e)
		{
			if (!IsRelevantDocument(e.Document))
				return;

			// Looks up the environment that the render settings use for skylighting when
			// rendering; if there is none, no content change can affect the skylight and the event
			// is dropped.
			var env = e.Document.RenderSettings.RenderEnvironment(
				RenderSettings.EnvironmentUsage.Skylighting,
				RenderSettings.EnvironmentPurpose.ForRendering);
			if (env == null)
				return;

			// Changes to the skylighting environment itself or to its direct children refresh the
			// output.
			var parentId = e.Content?.Parent?.Id;
			// An event passes only if its content is the environment or a direct child of it, for
			// example a texture whose parent is that environment; null content gives null for both
			// ids and is dropped.
			if (e.Content?.Id != env.Id && parentId != env.Id)
				return;

			DocumentModified(e.Document);
		}
	}
}
