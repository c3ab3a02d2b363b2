/*
 * Lists the standard model viewports of the current Rhino document, filtered by an optional name
 * input whose matching method comes from the input parameter. SolveInstance selects each view's
 * main viewport, keeps those of standard type that pass the filter, and casts them to
 * ModelStandardViewport. View create, destroy, modify and rename events go to one handler. That
 * handler ignores page views and other documents, and with a filter present it expires the
 * component only when the changed view passes the filter.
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
    public sealed class QueryStandardViewports : QueryContent
    {
        /// <summary>
        /// Persistent fields for a component
        /// </summary>
        private static readonly ParamDefinition[] inputs;

        /// <summary>
        /// Output fields for a component
        /// </summary>
        private static readonly ParamDefinition[] outputs;

        public override Guid ComponentGuid => new Guid("{0fee6d09-eed8-4b01-ae29-de1806683baf}");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryViewports");

        public QueryStandardViewports () : base ("Query Viewports", "Viewports", "Query a Rhino document for all available viewports", ModuleOptions.ComponentsCategory, ModuleOptions.ViewportsSubcategory)
        {
        }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            // Gather inputs

            var doc = CurrentDocument;
            // Without a current document no output is set.
            if (doc is null) return;

            var index = 0;
            var name = string.Empty;
            // Input 0 is looked up by its parameter name "Name"; if TryGetData reports false, the
            // solve produces nothing.
            if (!TryGetData (DA, inputs[index++].Param.Name, out name)) return;

            // The typed parameter is needed because PassFilter takes it together with the text to
            // apply the chosen matching method.
            if (!(Params.Input[0] is Param_MatchText param)) return;

            // Compute outputs

            using (var _ = ModelManifest.SynchronizedScope (ExpireOnModelEvent))
            {
                // NOTE - For most modeless functions, use: ModelManifest.SynchronizedScope(ExpireOnModelEvent)
                // If the function creates something with geometry (brep, mesh, curve, surface), use: ModelManifest.EndAutomaticCommitScope(ExpireOnModelEvent)

                var viewports = doc.Views

                    .Select (x => x.MainViewport)
                    .Where (x => x.ViewportType == ViewportType.Standard)
                    .Where (x => PassFilter (x, name, param))
                    .Select (x => (ModelStandardViewport) x);

                // The lazily built sequence is cut off while Escape is held. It is enumerated by
                // SetDataList inside the scope.
                var result = viewports.TakeWhileIsNotEscapeKeyDown (this);

                DA.SetDataList (0, result);
            }
        }

        protected override void AddModelHandlers ()
        {
            base.AddModelHandlers ();
            // Each subscription has a matching removal in RemoveModelHandlers, done in reverse
            // order before the base call.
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
            // Only standard viewport changes can alter this list; page view events return here.
            if (e.View.MainViewport.ViewportType != ViewportType.Standard)
                return;
            if (!IsRelevantDocument (e.View.Document))
                return;

            // VolatileData holds the collected filter strings from the last solve.
            var param = Params.Input[0] as Param_MatchText;
            var input = param.VolatileData;

            // NOTE - Do not remove. This block prevents premature expiration that can happen from async chaos.

            if (!input.IsEmpty)
                foreach (GH_String filter in input.AllData (true))
                {
                    // A view that fails a filter moves on to the next filter. The first passing
                    // filter expires the document and stops the loop. When the input holds no
                    // data, the else branch expires unconditionally.
                    if (!PassFilter (e.View, filter.Value, param))
                        continue;
                    DocumentModified (e.View.Document);
                    return;
                }
            else
                DocumentModified (e.View.Document);
        }

        static QueryStandardViewports ()
        {
            // A single optional Name input; Param_MatchText provides the matching options
            // PassFilter uses.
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

            // List output at index 0, matching SetDataList (0, …) in SolveInstance.
            outputs = new[]
            {
                new ParamDefinition (
                    new Param_ModelStandardViewport
                    {
                        Name = "Viewports", NickName = "V",
                        Description = "The resultant list of available model viewports",
                        Access = GH_ParamAccess.list
                    })
            };
        }
    }
}
