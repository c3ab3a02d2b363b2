/*
 * Lists the current Rhino document's dimension styles as annotation styles, optionally filtered by
 * name, and keeps that list current by listening to dimension style table events. SolveInstance
 * reads the name filter, walks the document's style table inside a synchronized scope and outputs
 * each non-deleted style that passes the filter. The table event handler is added and removed
 * alongside the base model handlers. It expires the component only when a changed style could
 * alter the output. A context menu item opens Rhino's annotation styles page for the active
 * document.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using System;
using System.Linq;
using System.Windows.Forms;

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryAnnotationStyles : QueryContent
    {
        static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_MatchText
            {
                Name = "Name",
                NickName = "N",
                Description = "Name filter. Right-click on this parameter to set the matching method.",
                Optional = true
            })
        };

        static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_ModelAnnotationStyle
            {
                Name = "Annotation Styles",
                NickName = "As",
                Description = "The resultant list of available annotation styles in the model.",
                Access = GH_ParamAccess.list
            })
        };



        #region properties

        public override Guid ComponentGuid => new Guid("{0233A5E5-91D3-4CD6-BE0F-6D7CE5DE3202}");
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("QueryDimesionStyles");

        #endregion



        #region constructors

        public QueryAnnotationStyles() : base("Query Annotation Styles", "Styles", "Query a Rhino document for all available annotation styles", ModuleOptions.ComponentsCategory, ModuleOptions.AnnotationsSubcategory) { }

        #endregion



        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;



        #region functions

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Without a Rhino document there is nothing to query, so the solution ends with no
            // output.
            if (!(CurrentDocument is RhinoDoc d))
                return;

            var i = 0;
            // The input is read by its parameter name; if the read fails the solution ends with no
            // output.
            if (!TryGetData(DA, inputs[i++].Param.Name, out string name))
                return;

            // The parameter itself goes to PassFilter with the pattern, so matching follows the
            // parameter's own settings.
            var param = Params.Input[0] as Param_MatchText;

            using (Grasshopper.Rhinoceros.ModelManifest.SynchronizedScope(ExpireOnModelEvent))
            {
                // Entries flagged IsDeleted are skipped; each remaining style that passes the
                // filter is converted to ModelAnnotationStyle.
                var q = from x in d.DimStyles
                        where !x.IsDeleted && PassFilter(x, name, param)
                        select (ModelAnnotationStyle)x;

                DA.SetDataList(0, q.TakeWhileIsNotEscapeKeyDown(this));
            }
        }
        protected override void AddModelHandlers()
        {
            base.AddModelHandlers();
            // Subscribed after the base handlers and unsubscribed before them, so
            // RemoveModelHandlers undoes AddModelHandlers in reverse order.
            RhinoDoc.DimensionStyleTableEvent += DimensionStyleTableEvent;
        }
        protected override void RemoveModelHandlers()
        {
            RhinoDoc.DimensionStyleTableEvent -= DimensionStyleTableEvent;
            base.RemoveModelHandlers();
        }
        void DimensionStyleTableEvent(object sender, DimStyleTableEventArgs e)
        {
            // Before the component has ever solved there is no output to invalidate.
            if (Phase == GH_SolutionPhase.Blank)
                return;

            // Only event types ordered at or below Modified in the enum get through; every later
            // kind is ignored.
            if (e.EventType > DimStyleTableEventType.Modified)
                return;

            // Events from other documents, and events where the style is a reference style before
            // or after the change, are ignored.
            if (!IsRelevantDocument(e.Document) || e.NewState?.IsReference == true || e.OldState?.IsReference == true)
                return;

            var param = Params.Input[0] as Param_MatchText;
            var strings = param.VolatileData;
            // With filter strings present, the component expires only if some pattern matches the
            // new or the old state, so a rename into or out of the filter still counts. The loop
            // breaks at the first match so DocumentModified runs once. With no filter strings,
            // every change expires it.
            if (!strings.IsEmpty)
            {
                foreach (var s in strings.AllData(true).Cast<GH_String>())
                {
                    if (PassFilter(e.NewState, s.Value, param) || PassFilter(e.OldState, s.Value, param))
                    {
                        DocumentModified(e.Document);
                        break;
                    }
                }
            }
            else
                DocumentModified(e.Document);
        }



        protected override void AppendAdditionalComponentMenuItems(ToolStripDropDown menu)
        {
            base.AppendAdditionalComponentMenuItems(menu);
            Menu_AppendItem(menu, $"Manage Document Annotation Styles…", Menu_DocumentAnnotationStyles);
        }
        void Menu_DocumentAnnotationStyles(object sender, EventArgs e)
        {
            if (ActiveDocument is RhinoDoc d)
                RhinoApp.RunScript(d.RuntimeSerialNumber, @"!_-DocumentPropertiesPage _AnnotationStyles", false);
        }

        #endregion
    }
}
