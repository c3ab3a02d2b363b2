/*
 * Lists the named views saved in the current Rhino document, optionally filtered by name through
 * the Name input's matching method. SolveInstance reads the filter, walks the document's named
 * view table inside a synchronized scope and outputs each passing view converted to
 * ModelNamedView.
 */
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Params;
using IOComponents.Properties;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Globalization;
using System.Linq;

namespace IOComponents.Rhinoceros.Query
{
    public sealed class QueryNamedViews : QueryContent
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
            new ParamDefinition(new Param_ModelContent
            {
                Name = "Views",
                NickName = "V",
                Description = "The resultant list of available model named views",
                Access = GH_ParamAccess.list
            })
        };



        #region properties

        public override Guid ComponentGuid => new Guid("{8159A06A-1E33-498E-8884-97D3F76D1D7C}");
        public override GH_Exposure Exposure => GH_Exposure.primary;

        protected override System.Drawing.Bitmap Icon => Resources.QueryNamedViews_24x24;

        #endregion



        #region constructors

        public QueryNamedViews() : base("Query Named Views", "Named Views", "Query a Rhino document for all available named views", ModuleOptions.ComponentsCategory, ModuleOptions.ViewportsSubcategory) { }

        #endregion



        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;



        #region functions

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Nothing is output when the current document is not a Rhino document.
            if (!(CurrentDocument is RhinoDoc d))
                return;

            var i = 0;
            // A failed read of the Name input ends the solution with no output.
            if (!TryGetData(DA, inputs[i++].Param.Name, out string name))
                return;

            var param = Params.Input[0] as Param_MatchText;

            using (Grasshopper.Rhinoceros.ModelManifest.SynchronizedScope(ExpireOnModelEvent))
            {
                // Every entry of the named view table is considered, and the name filter is the
                // only test.
                var q = from x in d.NamedViews
                        where PassFilter(x, name, param)
                        select (ModelNamedView)x;

                DA.SetDataList(0, q.TakeWhileIsNotEscapeKeyDown(this));
            }
        }

        /// <summary>
        /// A null view never passes; otherwise its Name is matched against the pattern through the
        /// parameter's MatchText, using the invariant culture.
        /// </summary>
        static bool PassFilter(ViewInfo content, string pattern, Param_MatchText param) => content != null && param.MatchText(content.Name, pattern, true, CultureInfo.InvariantCulture);

        /// <summary>
        /// Overrides the base flag to false for this component.
        /// </summary>
        internal override bool IsSyncroniseCapable => false;

        #endregion
    }
}
