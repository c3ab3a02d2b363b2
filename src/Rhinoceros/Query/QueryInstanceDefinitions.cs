/*
 * Lists the non-deleted block definitions of the current Rhino document whose names pass an
 * optional text filter, and outputs them as model block definitions. Solving reads the filter and
 * queries the definition table inside a manifest-synchronized scope. It emits the results through
 * TakeWhileIsNotEscapeKeyDown. Handlers added alongside the base model handlers watch the
 * definition table and object attribute changes, and mark the document modified only when a change
 * could alter this component's current result.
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
    public sealed class QueryInstanceDefinitions : QueryContent
    {
        /// <summary>
        /// The single optional input is a name filter. Its Param_MatchText instance also carries
        /// the matching method that PassFilter uses, which is why both SolveInstance and the table
        /// handler cast input 0 back to it.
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
            new ParamDefinition(new Param_ModelInstanceDefinition
            {
                Name = "Block Definitions",
                NickName = "Bd",
                Description = "The resultant list of available block definitions in the model.",
                Access = GH_ParamAccess.list
            })
        };

        public override Guid ComponentGuid => new Guid("{960a32ab-3e64-4075-855d-df701ee924e7}");
        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryBlockDefinitions");

        public QueryInstanceDefinitions() : base("Query Model Block Definitions", "Block Definitions", "Query a Rhino document for all available block definitions", ModuleOptions.ComponentsCategory, ModuleOptions.ModelSubcategory)
        {
            // Hidden turns off the component's geometry preview by default.
            Hidden = true;
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var document = CurrentDocument;
            // Without a current document there is nothing to query, so the output stays unset.
            if (document is null)
                return;

            var index = 0;
            // index starts at 0, so this reads the first input by its declared name; a false
            // result stops the solve with no output.
            if (!TryGetData<string>(DA, inputs[index++].Param.Name, out var name))
                return;

            var param = Params.Input[0] as Param_MatchText;
            using (ModelManifest.SynchronizedScope(ExpireOnModelEvent))
            {
                // Deleted definitions are dropped before filtering, and each remaining one is
                // converted to a ModelInstanceDefinition only as the sequence is enumerated.
                var definitions = document.InstanceDefinitions
                  .Where(x => !x.IsDeleted && PassFilter(x, name, param))
                  .Select(x => (ModelInstanceDefinition)x);

                // The query is lazy, so filtering and conversion happen here as SetDataList
                // consumes it, still inside the synchronized scope.
                DA.SetDataList(0, definitions.TakeWhileIsNotEscapeKeyDown(this, 2));
            }
        }

        protected override void AddModelHandlers()
        {
            // Base handlers are registered first and removed last, so the two subscriptions here
            // sit nested inside them.
            base.AddModelHandlers();
            RhinoDoc.InstanceDefinitionTableEvent += InstanceDefinitionTableEvent;
            RhinoDoc.ModifyObjectAttributes += OnObjectAttributesModified;
        }

        protected override void RemoveModelHandlers()
        {
            RhinoDoc.ModifyObjectAttributes -= OnObjectAttributesModified;
            RhinoDoc.InstanceDefinitionTableEvent -= InstanceDefinitionTableEvent;
            base.RemoveModelHandlers();
        }

        void OnObjectAttributesModified(object sender, RhinoModifyObjectAttributesEventArgs e)
        {
            // Only changes to objects that are block definition geometry can affect this output.
            if (!e.RhinoObject.IsInstanceDefinitionGeometry)
                return;

            if (!IsRelevantDocument(e.Document))
                return;

            // Scans the definitions currently in the output and expires the solution once if any
            // of them contains the modified object; null entries fail the == true test and are
            // skipped.
            foreach (var output in Params.Output[0].VolatileData.AllData(true).OfType<ModelInstanceDefinition>())
            {
                if (output?.Objects.Select(x => x.Id).Any(x => x == e.RhinoObject.Id) == true)
                {
                    DocumentModified(e.Document);
                    return;
                }
            }
        }

        void InstanceDefinitionTableEvent(object sender, InstanceDefinitionTableEventArgs e)
        {
            // A component in the Blank phase has no solution to expire.
            if (Phase == GH_SolutionPhase.Blank)
                return;

            // Event types ordered after Modified in the enum are ignored.
            if (e.EventType > InstanceDefinitionTableEventType.Modified)
                return;

            // Changes involving reference definitions, in either the old or the new state, are
            // ignored.
            if (!IsRelevantDocument(e.Document) || e.NewState?.IsReference == true || e.OldState?.IsReference == true)
                return;

            var param = Params.Input[0] as Param_MatchText;
            var data = param.VolatileData;
            // When names are supplied, a change matters only if the definition matched a filter
            // before or after it. For example, renaming a definition so it no longer matches still
            // expires the solution, because its old state passed.
            if (!data.IsEmpty)
            {
                foreach (GH_String name in data.AllData(true))
                {
                    if (PassFilter(e.NewState, name.Value, param) || PassFilter(e.OldState, name.Value, param))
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
