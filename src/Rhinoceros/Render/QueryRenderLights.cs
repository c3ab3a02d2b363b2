/*
 * A Grasshopper component that lists the light objects in the current Rhino document. They are
 * filtered by optional name and layer match-text inputs and output as one list of all lights plus
 * one list per light style. SolveInstance builds a set of matching layer indices, filters the
 * light table, and fills each output according to its LightStyle tag. Object, light-table and
 * layer-table events from the document are routed to ObjectTableEvent or OnLayerTableEvent. These
 * expire the component only when the change could alter the filtered result. The ObjectsInFlux set
 * lets one replace action be handled once instead of also as a separate delete and add.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using LightStyle = Rhino.Geometry.LightStyle;

using IOComponents.Rhinoceros.Query;
using IOComponents.Rhinoceros.Render;


namespace IOComponents.Rhinoceros.Render
{
	public class QueryRenderLights : QueryContent
	{
		private static readonly ParamDefinition[] inputs = new ParamDefinition[]
		{
			new ParamDefinition(new Param_MatchText()
			{
				Name = "Name",
				NickName = "N",
				Description = "Name filter. Right-click on this parameter to set the matching method.",
				Optional = true
			}),
			new ParamDefinition(new Param_MatchText()
			{
				Name = "Layer",
				NickName = "L",
				Description = "An optional layer name filter. Right-click on this parameter to set the matching method.",
				Optional = true
			}),
		};

		/// <summary>
		/// Each output's tag is the LightStyle it collects; the first output's tag None means no
		/// style restriction, so it receives every light that passes the filters.
		/// </summary>
		private static readonly ParamDefinition[] outputs = new ParamDefinition[]
		{
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Lights",
				NickName = "L",
				Description = "The resultant list of available lights in the model.",
				Access = GH_ParamAccess.list
			},
				rel: ParamRelevance.Primary,
				tag: LightStyle.None),
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Directional Light",
				NickName = "Dl",
				Description = "The resultant list of available directional lights in the model.",
				Access = GH_ParamAccess.list,
			},
				rel: ParamRelevance.Secondary,
				tag: LightStyle.WorldDirectional),
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Linear Light",
				NickName = "Ll",
				Description = "The resultant list of available linear lights in the model.",
				Access = GH_ParamAccess.list,
			},
				rel: ParamRelevance.Secondary,
				tag: LightStyle.WorldLinear),
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Point Light",
				NickName = "Pl",
				Description = "The resultant list of available point lights in the model.",
				Access = GH_ParamAccess.list,
			},
				rel: ParamRelevance.Secondary,
				tag: LightStyle.WorldPoint),
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Rectangular Light",
				NickName = "Rl",
				Description = "The resultant list of available rectangular lights in the model.",
				Access = GH_ParamAccess.list,
			},
				rel: ParamRelevance.Secondary,
				tag: LightStyle.WorldRectangular),
			new ParamDefinition(new Param_ModelObject()
			{
				Name = "Spotlight",
				NickName = "S",
				Description = "The resultant list of available spotlights in the model.",
				Access = GH_ParamAccess.list,
			},
				rel: ParamRelevance.Secondary,
				tag: LightStyle.WorldSpot),
		};

		/// <inheritdoc />
		public override Guid ComponentGuid => new Guid("{BC42E6E8-5A56-41EB-9E25-D326AA490C82}");

		/// <inheritdoc />
		public override GH_Exposure Exposure => GH_Exposure.secondary;

		/// <inheritdoc />
		protected override System.Drawing.Bitmap Icon => Properties.Resources.QueryLights_24x24;

		public QueryRenderLights()
			: base("Query Model Lights", "Lights", "Query a Rhino document for all available lights",
				ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
		{
		}

		protected override ParamDefinition[] Inputs => inputs;

		protected override ParamDefinition[] Outputs => outputs;

		/// <inheritdoc />
		public override void VariableParameterMaintenance()
		{
			base.VariableParameterMaintenance();

			// Only show the "Lights" parameter, as it aggregates all the subtype ones.
			var lightsIndex = Params.IndexOfOutputParam("Lights");
			// If the Lights output has been removed, every remaining output is shown; otherwise
			// all outputs are hidden and then Lights alone is shown again.
			if (lightsIndex < 0)
			{
				foreach (var output in Params.Output.Cast<IGH_PreviewObject>())
					output.Hidden = false;
				return;
			}

			foreach (var output in Params.Output.Cast<IGH_PreviewObject>())
				output.Hidden = true;

			(Params.Output[lightsIndex] as IGH_PreviewObject).Hidden = false;
		}

		protected override void SolveInstance(IGH_DataAccess DA)
		{
			var doc = CurrentDocument;

			if (doc is null)
				return;

			// With no outputs there is nothing to set, so the inputs are not even read.
			if (Params.Output.Count == 0)
				return;

			var index = 0;
			// The index advances so each input is read by its declared name in order; a false
			// result from TryGetData ends the solve.
			if (!TryGetData(DA, inputs[index++].Param.Name, out string nameFilter)) return;
			if (!TryGetData(DA, inputs[index++].Param.Name, out string layerFilter)) return;
			var nameParam = Params.Input[0] as Param_MatchText;
			var layerParam = Params.Input[1] as Param_MatchText;

			// A null layer filter leaves layers null, which means no layer restriction below;
			// otherwise layers holds the indices of non-deleted layers that pass the filter.
			var layers = layerFilter == null
				? null
				: new HashSet<int>(doc.Layers
					// Only include the layer if it passes the layer filter.
					.Where(x => !x.IsDeleted && PassFilter(x, layerFilter, layerParam))
					// Store the respective layer indices in a set for quicker lookup in the next step.
					.Select(x => x.Index));
			// A layer filter that matches no layer can match no light, so the outputs are left
			// unset.
			if (layers?.Count == 0)
				return;

			using var _ = ModelManifest.SynchronizedScope(ExpireOnModelEvent);

			// Get render lights.
			var lights = doc.Lights
				// Remove deleted.
				.Where(x => !x.IsDeleted)
				// Only include the objects whose name is matched by the name filter.
				.Where(x => PassFilter(x, nameFilter, nameParam))
				// Only include the objects whose layer is contained in the set or all layers
				// are included if the layer filter is empty.
				.Where(x => layers?.Contains(x.Attributes.LayerIndex) ?? true)
				.TakeWhileIsNotEscapeKeyDown(this);

			// The same filtered light sequence feeds every output.
			for (var i = 0; i < outputs.Length; i++)
			{
				// A tag that is not a LightStyle falls back to None, meaning all styles; for
				// example, the Point Light output's tag WorldPoint keeps only lights whose
				// LightGeometry.LightStyle is WorldPoint.
				var lightType = outputs[i].Tag is LightStyle type ? type : LightStyle.None;
				// lightType is declared inside the loop, so each lambda captures its own style
				// rather than the last one.
				TrySetDataList(DA, outputs[i].Param.Name, () => lights
					.Where(x => lightType == LightStyle.None || x.LightGeometry.LightStyle == lightType)
					.Select(x => (ModelObject)x));
			}
		}

		/// <inheritdoc />
		protected override void AddModelHandlers()
		{
			// Each subscription here must have a matching unsubscription in RemoveModelHandlers,
			// or the handler keeps receiving document events.
			base.AddModelHandlers();
			RhinoDoc.AddRhinoObject += OnObjectAdded;
			RhinoDoc.DeleteRhinoObject += OnObjectDeleted;
			RhinoDoc.UndeleteRhinoObject += OnObjectUndeleted;
			RhinoDoc.ReplaceRhinoObject += OnObjectReplaced;
			RhinoDoc.ModifyObjectAttributes += OnObjectAttributesModified;
			RhinoDoc.LayerTableEvent += OnLayerTableEvent;
			RhinoDoc.LightTableEvent += OnLightTableEvent;
		}

		/// <inheritdoc />
		protected override void RemoveModelHandlers()
		{
			base.RemoveModelHandlers();
			RhinoDoc.AddRhinoObject -= OnObjectAdded;
			RhinoDoc.DeleteRhinoObject -= OnObjectDeleted;
			RhinoDoc.UndeleteRhinoObject -= OnObjectUndeleted;
			RhinoDoc.ReplaceRhinoObject -= OnObjectReplaced;
			RhinoDoc.ModifyObjectAttributes -= OnObjectAttributesModified;
			RhinoDoc.LayerTableEvent -= OnLayerTableEvent;
			RhinoDoc.LightTableEvent -= OnLightTableEvent;
		}

		/// <summary>
		/// Holds references to objects that are being replaced with new ones to minimize
		/// the update rate of the preview by absorbing the replace action.
		/// </summary>
		private readonly HashSet<Guid> ObjectsInFlux = new HashSet<Guid>();

		/// <summary>
		/// The replaced id is recorded before forwarding, so the delete and add or undelete events
		/// for the same id are skipped; the first add or undelete seen for that id clears it from
		/// the set.
		/// </summary>
		private void OnObjectReplaced(object sender, RhinoReplaceObjectEventArgs e)
		{
			ObjectsInFlux.Add(e.ObjectId);
			ObjectTableEvent(sender,
				newObj: e.NewRhinoObject, newAttr: e.NewRhinoObject.Attributes,
				oldObj: e.OldRhinoObject, oldAttr: e.OldRhinoObject.Attributes);
		}

		private void OnObjectAdded(object sender, RhinoObjectEventArgs e)
		{
			// Ignore existing objects that are being replaced.
			if (ObjectsInFlux.Remove(e.ObjectId))
				return;

			ObjectTableEvent(sender,
				newObj: e.TheObject, newAttr: e.TheObject.Attributes,
				oldObj: null, oldAttr: null);
		}

		/// <summary>
		/// Contains rather than Remove leaves the id in the set, so the add or undelete that
		/// follows is absorbed as well.
		/// </summary>
		private void OnObjectDeleted(object sender, RhinoObjectEventArgs e)
		{
			// Ignore objects that are being replaced.
			if (ObjectsInFlux.Contains(e.ObjectId))
				return;

			ObjectTableEvent(sender,
				newObj: null, newAttr: null,
				oldObj: e.TheObject, oldAttr: e.TheObject.Attributes);
		}

		private void OnObjectUndeleted(object sender, RhinoObjectEventArgs e)
		{
			// Ignore existing objects that are being replaced.
			if (ObjectsInFlux.Remove(e.ObjectId))
				return;

			ObjectTableEvent(sender,
				newObj: e.TheObject, newAttr: e.TheObject.Attributes,
				oldObj: null, oldAttr: null);
		}

		/// <summary>
		/// The same object is passed as both old and new but with its previous attributes, so a
		/// layer change is tested against the layer before and after.
		/// </summary>
		private void OnObjectAttributesModified(object sender, RhinoModifyObjectAttributesEventArgs e)
		{
			ObjectTableEvent(sender,
				newObj: e.RhinoObject, newAttr: e.RhinoObject.Attributes,
				oldObj: e.RhinoObject, oldAttr: e.OldAttributes);
		}

		/// <summary>
		/// Only the new state is passed, so the filters are tested against it alone.
		/// </summary>
		private void OnLightTableEvent(object sender, LightTableEventArgs e)
		{
			ObjectTableEvent(sender,
				newObj: e.NewState, newAttr: e.NewState.Attributes,
				oldObj: null, oldAttr: null);
		}

		/// <summary>
		/// Combines the individual events concerning objects in the lights table.
		/// </summary>
		/// <param name="sender">The object where the event handler is attached.</param>
		/// <param name="newObj">The new light object in the lights table.</param>
		/// <param name="oldObj">The previous light object in the lights table.</param>
		private void ObjectTableEvent(object sender,
			RhinoObject newObj, ObjectAttributes newAttr, RhinoObject oldObj, ObjectAttributes oldAttr)
		{
			// Events arriving while the solution phase is Blank are ignored.
			if (Phase == GH_SolutionPhase.Blank)
				return;

			// A delete supplies only oldObj, so the document comes from whichever side is present.
			var doc = newObj?.Document ?? oldObj?.Document;
			if (!IsRelevantDocument(doc))
				return;

			var type = ObjectType.None;
			// Reference objects and instance-definition geometry on either side end processing.
			if (newObj != null)
			{
				if (newObj.IsReference)
					return;
				if (newObj.IsInstanceDefinitionGeometry)
					return;
				// Only the Light bit is kept; for example, a change involving a curve on both
				// sides leaves type as None and is dropped below.
				type |= newObj.ObjectType & ObjectType.Light;
			}

			if (oldObj != null)
			{
				if (oldObj.IsReference)
					return;
				if (oldObj.IsInstanceDefinitionGeometry)
					return;
				type |= oldObj.ObjectType & ObjectType.Light;
			}

			if (type == ObjectType.None)
				return;

			var nameParam = Params.Input[0] as Param_MatchText;
			var nameParamData = nameParam.VolatileData;
			var layerParam = Params.Input[1] as Param_MatchText;
			var layerParamData = layerParam.VolatileData;

			// With no filter data at all, any light change expires the component; otherwise only a
			// change whose new or old side passes some filter value does.
			if (!nameParamData.IsEmpty || !layerParamData.IsEmpty)
			{
				// Slow path.
				foreach (GH_String branch in nameParamData.AllData(true))
				{
					// The name is tested on the new object and on the old attributes, so renaming
					// a light out of a matching name still expires the component.
					if (PassFilter(newObj as ModelComponent, branch.Value, nameParam) ||
						PassFilter(oldAttr, branch.Value, nameParam))
					{
						DocumentModified(doc);
						return;
					}
				}

				// If only the name filter has data and no value matched, this loop has nothing to
				// iterate and the change is dropped.
				foreach (GH_String branch in layerParamData.AllData(true))
				{
					// Layer indices come from each side's attributes; a side with null attributes
					// is skipped.
					if ((newAttr != null && PassFilter(doc.Layers[newAttr.LayerIndex], branch.Value, layerParam)) ||
						(oldAttr != null && PassFilter(doc.Layers[oldAttr.LayerIndex], branch.Value, layerParam)))
					{
						DocumentModified(doc);
						return;
					}
				}
			}
			else
			{
				DocumentModified(doc);
			}
		}

		private void OnLayerTableEvent(object sender, LayerTableEventArgs e)
		{
			if (Phase == GH_SolutionPhase.Blank)
				return;

			// Only layer event types whose enum value is at most Modified are handled.
			if (e.EventType > LayerTableEventType.Modified)
				return;

			if (!IsRelevantDocument(e.Document))
				return;

			var layerParam = Params.Input[1] as Param_MatchText;
			var layerParamData = layerParam.VolatileData;
			// With no layer filter, any handled layer change expires the component.
			if (layerParamData.IsEmpty)
			{
				DocumentModified(e.Document);
				return;
			}

			// Slow path.
			foreach (GH_String branch in layerParamData.AllData(true))
			{
				// A layer that passes a filter value before or after the change expires the
				// component, for example when a matching layer is renamed to a name that no longer
				// matches.
				if (PassFilter(e.NewState, branch.Value, layerParam) ||
					PassFilter(e.OldState, branch.Value, layerParam))
				{
					DocumentModified(e.Document);
					return;
				}
			}
		}
	}
}
