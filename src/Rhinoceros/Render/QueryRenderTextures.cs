/*
 * Collects render textures from the current Rhino document, including those held inside materials
 * and environments, and outputs the ones whose name passes an optional text filter as model
 * texture values. It follows the same pattern as the environment query: static parameter
 * definitions exposed through Inputs and Outputs, a filter read by the first input's name, and a
 * query run inside a ModelManifest synchronized scope tied to ExpireOnModelEvent. The component is
 * registered with hidden exposure.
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
    public class QueryRenderTextures : QueryRenderContent<RenderTexture>
    {
        #region fields
        /// <summary>
        /// A single optional filter input; SolveInstance looks up its value by this Name.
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
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelRenderTexture()
            {
                Name = "Textures",
                NickName = "T",
                Description = "The resultant list of available textures in the model.",
                Access = GH_ParamAccess.list
            })
        };
        #endregion
        public override Guid ComponentGuid { get => new Guid("{91B5CFC2-A618-48E3-BDC5-1FBC356D4B68}"); }
        /// <summary>
        /// Hidden exposure keeps the component off the toolbar panels, though it can still be
        /// placed through search.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        protected override Bitmap Icon => Resources.QueryTextures_24x24;
        public QueryRenderTextures() : base("Query Model Textures", "Textures", "Query a Rhino document for all available render textures", ModuleOptions.ComponentsCategory, ModuleOptions.MaterialsSubcategory)
        { }
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // this component didn't run yet because the doc was not available at creation, silently return
            var doc = CurrentDocument;
            if (doc is null) return;
            int j = 0;
            // Leaves j at 1; a failed read ends the solve with output 0 unset.
            if (!TryGetData(DA, inputs[j++].Param.Name, out string name)) return;

            // This is null when input 0 is not a Param_MatchText, and it is passed on to
            // PassFilter as is.
            Param_MatchText param = Params.Input[0] as Param_MatchText;
            using (var q = ModelManifest.SynchronizedScope(this.ExpireOnModelEvent))
            {
                // Textures are gathered from three sources in order: those nested in materials,
                // then in environments, then the document's own texture table. Each is passed to
                // GetContent with null, which walks its children, and only RenderTexture results are kept.
                var res = doc.RenderMaterials.SelectMany(x => GetContent(x, null))
                    .OfType<RenderTexture>().Concat(doc.RenderEnvironments.SelectMany(x => GetContent(x, null))
                    .OfType<RenderTexture>().Concat(doc.RenderTextures.SelectMany(x => GetContent(x, null))
                    .OfType<RenderTexture>()))
                    .Where(x => PassFilter(x, name, param))
                    .Select(x => (ModelRenderTexture)x)
                    .TakeWhileIsNotEscapeKeyDown(this);

                // res is lazy, so the three sources are walked only as SetDataList enumerates it,
                // inside the synchronized scope.
                DA.SetDataList(0, res);
            }
        }
    }
}
