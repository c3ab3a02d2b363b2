/*
 * Lists the non-deleted layers of the current Rhino document whose names pass an optional text
 * filter, and outputs them as model layers. SolveInstance reads the filter and enumerates the
 * layer table inside a manifest-synchronized scope. A layer-table handler is added and removed
 * together with the base model handlers. It marks the document modified only when a change touches
 * a layer that the filter matches, either before or after the change.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryLayers : QueryContent
    {
        /// <summary>
        /// The Param_MatchText input carries both the name patterns and the matching method; input
        /// 0 is cast back to it to drive PassFilter.
        /// </summary>
        static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_MatchText
            {
                Name = "Name",
                NickName = "N",
                Description = "Name filter. Right-click on this parameter to set the matching method.",
                Optional = true
            }),
        };

        static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_ModelLayer
            {
                Name = "Layers",
                NickName = "L",
                Description = "The resultant list of available layers in the model.",
                Access = GH_ParamAccess.list
            })
        };

        public override Guid ComponentGuid => new Guid("{1778F81A-DBAB-422C-9D84-98A5F6D260FB}");
        public override GH_Exposure Exposure => GH_Exposure.primary;
        protected override Bitmap Icon => Properties.Resources.QueryLayers_24x24;

        public QueryLayers() : base("Query Model Layers", "Layers", "Query a Rhino document for all available layers", ModuleOptions.ComponentsCategory, ModuleOptions.ModelSubcategory)
        {
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var document = CurrentDocument;
            // With no current document the output stays unset.
            if (document is null)
                return;

            var index = 0;
            // Reads the first input by its name; a false result ends the solve with no output.
            if (!TryGetData<string>(DA, inputs[index++].Param.Name, out var name))
                return;

            var param = Params.Input[0] as Param_MatchText;
            using (ModelManifest.SynchronizedScope(ExpireOnModelEvent))
            {
                // Deleted layers are skipped, and conversion to ModelLayer happens lazily while
                // SetDataList enumerates the sequence.
                var layers = document.Layers
                  .Where(x => !x.IsDeleted && PassFilter(x, name, param))
                  .Select(x => (ModelLayer)x);

                DA.SetDataList(0, layers.TakeWhileIsNotEscapeKeyDown(this, 2));
            }
        }

        protected override void AddModelHandlers()
        {
            base.AddModelHandlers();
            // This handler is subscribed after the base handlers and unsubscribed before them,
            // keeping registration symmetric.
            RhinoDoc.LayerTableEvent += LayerTableEvent;
        }

        protected override void RemoveModelHandlers()
        {
            RhinoDoc.LayerTableEvent -= LayerTableEvent;
            base.RemoveModelHandlers();
        }

        void LayerTableEvent(object sender, LayerTableEventArgs e)
        {
            // There is no solution to expire while the phase is Blank.
            if (Phase == GH_SolutionPhase.Blank)
                return;

            // Only event types up to Modified in enum order are handled.
            if (e.EventType > LayerTableEventType.Modified)
                return;

            // Reference layers are ignored in either state.
            if (!IsRelevantDocument(e.Document) || e.NewState?.IsReference == true || e.OldState?.IsReference == true)
                return;

            var param = Params.Input[0] as Param_MatchText;
            var data = param.VolatileData;
            if (!data.IsEmpty)
            {
                foreach (GH_String name in data.AllData(true))
                {
                    // OldState is checked for null before filtering, so an event without an old
                    // state is tested only against the new state. Renaming a layer out of the
                    // filter still expires the solution, through its old state.
                    if (PassFilter(e.NewState, name.Value, param) || (e.OldState != null && PassFilter(e.OldState, name.Value, param)))
                    {
                        DocumentModified(e.Document);
                        return;
                    }
                }
            }
            else
                DocumentModified(e.Document);
        }
    }
}
