/*
 * Outputs the earth anchor point of the current Rhino document as one item. The solve reads the
 * anchor point inside a synchronized model scope. The context menu runs Rhino commands that let
 * the user edit the location. A document-properties listener expires the component only when the
 * document's anchor point no longer equals the value last output. The base class registers and
 * removes the model handlers, and this class adds one more pair.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Rhino;
using Rhino.Geometry;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using IOComponents.Properties;

// ReSharper disable once CheckNamespace

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryModelLocation : QueryContent
    {
        /// <summary>
        /// Persistent fields for a component
        /// </summary>
        private static readonly ParamDefinition[] inputs;

        /// <summary>
        /// Output fields for a component
        /// </summary>
        private static readonly ParamDefinition[] outputs;

        public override Guid ComponentGuid => new Guid("{902E68A0-33FE-4301-B5E7-35AA0F835DA9}");

        public override GH_Exposure Exposure => GH_Exposure.quarternary;

        protected override Bitmap Icon => Resources.QueryEarthAnchor_24x24;

        public QueryModelLocation () : base("Query Model Location", "Model Location", "Query a Rhino document for its location on earth", ModuleOptions.ComponentsCategory, "Model")
        {
        }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance (IGH_DataAccess DA)
        {
            var doc = CurrentDocument;
            // With no current document the solve returns early and output 0 stays empty.
            if (doc is null) return;

            // The using statement's body is the single SetData call, so the value is built while
            // the scope is open.
            using (var _ = ModelManifest.SynchronizedScope (ExpireOnModelEvent))

                DA.SetData (0, new ModelEarthAnchorPoint (doc.EarthAnchorPoint));
        }

        #region UserInterface

        public override void AppendAdditionalMenuItems (ToolStripDropDown menu)
        {
            Menu_AppendSeparator (menu);
            // Both items are enabled only while Rhino has an active document, matching the null
            // check in their handlers.
            Menu_AppendItem (menu, "Set Earth Anchor Point…", Menu_EarthAnchorPoint, RhinoDoc.ActiveDoc != null);
            Menu_AppendItem (menu, "Manage Document Location…", Menu_ModelLocation, RhinoDoc.ActiveDoc != null);
            base.AppendAdditionalMenuItems (menu);
        }

        private void Menu_EarthAnchorPoint (object sender, EventArgs e)
        {
            var document = ActiveDocument;
            // The command runs against this document's runtime serial number, not whichever
            // document becomes active later.
            if (!(document is null))
                RhinoApp.RunScript (document.RuntimeSerialNumber, "!_-EarthAnchorPoint _Enter", false);
        }

        private void Menu_ModelLocation (object sender, EventArgs e)
        {
            var document = ActiveDocument;
            if (!(document is null))
                RhinoApp.RunScript (document.RuntimeSerialNumber, "!_-DocumentPropertiesPage _Location", false);
        }

        #endregion

        #region Events

        protected override void AddModelHandlers ()
        {
            base.AddModelHandlers ();
            // Must stay paired with the unsubscription in RemoveModelHandlers, or the static Rhino
            // event keeps this component alive and keeps calling it.
            RhinoDoc.DocumentPropertiesChanged += DocumentPropertiesChanged;
        }

        protected override void RemoveModelHandlers ()
        {
            base.RemoveModelHandlers ();
            RhinoDoc.DocumentPropertiesChanged -= DocumentPropertiesChanged;
        }

        /// <remarks>EarthAnchorPointEventArgs is useless.</remarks>
        private void DocumentPropertiesChanged (object sender, DocumentEventArgs e)
        {
            // Property changes raised off the main thread are ignored.
            if (!RhinoApp.IsOnMainThread) return;
            if (!IsRelevantDocument (e.Document)) return;
            // Document property events fire for many changes, not only location. If the first
            // output item still equals the document's anchor point, nothing relevant changed and
            // expiration is skipped. An empty output or a non-anchor item fails the pattern and
            // falls through to expiration.
            if (Params.Output[0].VolatileData.AllData (true).FirstOrDefault () is ModelEarthAnchorPoint value && value.Equals (new ModelEarthAnchorPoint (e.Document.EarthAnchorPoint)))
                return;
            DocumentModified (e.Document);
        }
        #endregion

        static QueryModelLocation ()
        {
            // No inputs; the solve depends only on the current document.
            inputs = new ParamDefinition[]
            {
                // Optional parameters must come after required parameters.
            };

            // One item output at index 0, which SolveInstance writes and the properties handler
            // reads back.
            outputs = new[]
            {
                new ParamDefinition (
                    new Param_EarthAnchorPoint
                    {
                        Name = "Location", NickName = "L",
                        Description = "The model location on earth",
                        Access = GH_ParamAccess.item
                    })
            };
        }
    }
}
