/*
 * Lists the layout (page) viewports of the current Rhino document, optionally filtered by a name
 * whose matching method is set on the input parameter. SolveInstance walks the document's views,
 * keeps page viewports that pass the filter, and converts them inside a synchronized model scope.
 * Four view events share one handler, which ignores non-layout views and other documents. When
 * filters are present, the handler expires the component only if the changed view passes one of
 * them. Inputs and outputs are built once in the static constructor.
 */
using System;
using System.Drawing;
using System.Linq;
using Rhino.Display;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Params;

// ReSharper disable once CheckNamespace

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryPageViewports : QueryContent
    {
        /// <summary>
        /// Persistent fields for a component
        /// </summary>
        private static readonly ParamDefinition[] inputs;

        /// <summary>
        /// Output fields for a component
        /// </summary>
        private static readonly ParamDefinition[] outputs;

        public override Guid ComponentGuid => new Guid("{DD56E383-3492-4DA2-B857-781FAF3F6A39}");

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;

        protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryPages");

        public QueryPageViewports () : base("Query Layouts", "Layouts", "Query a Rhino document for all available layout viewports", ModuleOptions.ComponentsCategory, ModuleOptions.ViewportsSubcategory)
        {
        }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Renaming runs before base.AddedToDocument. Outputs saved under the old name "Pages"
        /// become "Layouts". Newer components already use "Layouts", so the lookup returns null and
        /// nothing changes.
        /// </summary>
        public override void AddedToDocument (GH_Document document)
        {
            // Better name, but too late to change the parameter name in the GUID.
            var parameter = Params.Output.FirstOrDefault (x => x.Name == "Pages");
            if (parameter!=null)
                parameter.Name = "Layouts";

            base.AddedToDocument (document);
        }

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Gather inputs

            var doc = CurrentDocument;
            if (doc is null) return;

            var index = 0;
            var name = string.Empty;
            // Reads input 0 ("Name") by its parameter name. A false return ends the solve with no
            // output.
            if (!TryGetData (DA, inputs[index++].Param.Name, out name)) return;

            // PassFilter receives the parameter itself as well as the text, so the solve stops if
            // input 0 is not a Param_MatchText.
            if (!(Params.Input[0] is Param_MatchText param)) return;

            // Compute outputs

            using (var _ = ModelManifest.SynchronizedScope (ExpireOnModelEvent))
            {
                // The query is lazy: it picks each view's main viewport, keeps only page viewports
                // that pass the name filter, and casts each one to ModelPageViewport.
                var viewports = doc.Views

                    .Select (x => x.MainViewport)
                    .Where (x => x.ViewportType == ViewportType.Page)
                    .Where (x => PassFilter (x, name, param))
                    .TakeWhileIsNotEscapeKeyDown (this)
                    .Select (x => (ModelPageViewport) x);

                // Enumeration happens when SetDataList consumes the sequence, so it runs inside
                // the synchronized scope.
                var result = viewports.TakeWhileIsNotEscapeKeyDown (this);

                DA.SetDataList (0, result);
            }
        }

        protected override void AddModelHandlers ()
        {
            base.AddModelHandlers ();
            // Create, destroy, modify and rename all route to one handler. RemoveModelHandlers
            // detaches them in reverse order before calling the base.
            RhinoView.Create += ViewTableEvent;
            RhinoView.Destroy += ViewTableEvent;
            RhinoView.Modified += ViewTableEvent;
            RhinoView.Rename += ViewTableEvent;
        }

        protected override void RemoveModelHandlers ()
        {
            RhinoView.Rename -= ViewTableEvent;
            RhinoView.Modified -= ViewTableEvent;
            RhinoView.Destroy -= ViewTableEvent;
            RhinoView.Create -= ViewTableEvent;
            base.RemoveModelHandlers ();
        }

        private void ViewTableEvent (object sender, ViewEventArgs e)
        {
            // Events from standard (non-page) views cannot change this output and are dropped.
            if (e.View.MainViewport.ViewportType != ViewportType.Page)
                return;
            if (!IsRelevantDocument (e.View.Document))
                return;

            var param = Params.Input[0] as Param_MatchText;
            var input = param.VolatileData;

            // NOTE - Do not remove. This block prevents premature expiration that can happen from async chaos.

            if (!input.IsEmpty)
                foreach (GH_String filter in input.AllData (true))
                {
                    // Each filter string is tested against the changed view. The first match
                    // expires the document and returns, so a view matching several filters
                    // triggers one expiration. If none match, nothing expires. With no filter
                    // data, the else branch always expires.
                    if (!PassFilter (e.View, filter.Value, param))
                        continue;
                    DocumentModified (e.View.Document);
                    return;
                }
            else
                DocumentModified (e.View.Document);
        }

        static QueryPageViewports ()
        {
            // One optional text input whose Param_MatchText type supplies the matching mode used
            // by PassFilter.
            inputs = new[]
            {
                new ParamDefinition (
                    new Param_MatchText
                    {
                        Name = "Name", NickName = "N",
                        Description = "Name filter. Right-click on this parameter to set the matching method.",
                        Optional = true
                    }), // This parameter adds a right-click menu that allows the user to set the matching method.
            };

            // List output, so each passing viewport becomes one item at output 0.
            outputs = new[]
            {
                new ParamDefinition (
                    new Param_ModelPageViewport
                    {
                        Name = "Layouts", NickName = "Ly",
                        Description = "The resultant list of available layout viewports",
                        Access = GH_ParamAccess.list
                    })
            };
        }
    }
}
