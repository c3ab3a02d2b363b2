/*
 * Lists the render environments of the current Rhino document as model environment values, keeping
 * only those whose name passes an optional text filter. The static parameter arrays are exposed
 * through the Inputs and Outputs overrides. SolveInstance reads the filter by the first input's
 * name and runs the query inside a ModelManifest synchronized scope given ExpireOnModelEvent.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;
using IOComponents.Properties;
using Rhino;
using Rhino.Render;
using System;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Render
{
    public class QueryRenderEnvironments : QueryRenderContent<RenderEnvironment>
    {
        #region fields
        /// <summary>
        /// A single optional text input; its Name is also the key SolveInstance uses to read the
        /// filter value.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_MatchText()
            {
                Name = "Name",
                NickName = "N",
                Description = "Name filter. Right-click on this parameter to set the matching method.",
                Optional = true
            })
        };

        /// <summary>
        /// A list output at index 0, which receives the converted environments.
        /// </summary>
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelRenderEnvironment()
            {
                Name = "Environments",
                NickName = "E",
                Description = "The resultant list of available environments in the model.",
                Access = GH_ParamAccess.list
            })
        };
        #endregion
        public override Guid ComponentGuid { get => new Guid("{00C2FE26-2082-44E4-A4FF-9460E8CECBD2}"); }
        public override GH_Exposure Exposure => (GH_Exposure)(GH_Exposure.quinary | GH_Exposure.obscure);
        protected override Bitmap Icon => Resources.QueryEnvironments_24x24;
        public QueryRenderEnvironments() : base("Query Model Environments", "Environments", "Query a Rhino document for all available render environments", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
        { }
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // this component didn't run yet because the doc was not available at creation, silently return
            var doc = CurrentDocument;
            if (doc is null) return;
            int j = 0;
            // j++ reads inputs[0] and leaves j at 1; if no value can be read, the method returns
            // before querying and sets no output.
            if (!TryGetData(DA, inputs[j++].Param.Name, out string name)) return;

            // The as cast yields null when input 0 is not a Param_MatchText, and that value goes
            // to PassFilter together with the name.
            Param_MatchText param = Params.Input[0] as Param_MatchText;
            using (var q = ModelManifest.SynchronizedScope(this.ExpireOnModelEvent))
            {
                // LINQ is deferred, so filtering, casting to ModelRenderEnvironment and the
                // TakeWhileIsNotEscapeKeyDown step run only as SetDataList enumerates res, still
                // inside the scope.
                var res = doc.RenderEnvironments.Where(x => PassFilter(x, name, param)).Select(x => (ModelRenderEnvironment)x).TakeWhileIsNotEscapeKeyDown(this);
                DA.SetDataList(0, res);
            }
        }
    }
}
