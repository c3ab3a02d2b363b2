/*
 * Lists the render materials of the current Rhino document, including nested render content,
 * filtered by an optional name pattern. SolveInstance expands each material with GetContent, keeps
 * RenderMaterial instances whose names pass the filter, converts them to ModelRenderMaterial and
 * may prepend the default material.
 */
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.Render;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Render
{
  using Params = Grasshopper.Rhinoceros.Params;
  using Params_Render = Grasshopper.Rhinoceros.Render.Params;

  public class QueryRenderMaterials : QueryRenderContent<RenderMaterial>
  {
    /// <summary>
    /// A single optional name filter; SolveInstance reads its matching method back from the same
    /// parameter.
    /// </summary>
    static readonly ParamDefinition[] inputs = new[]
    {
      new ParamDefinition(new Params.Param_MatchText()
      {
        Name = "Name",
        NickName = "N",
        Description = "Name filter. Right-click on this parameter to set the matching method.",
        Optional = true
      }),
    };

    static readonly ParamDefinition[] outputs = new[]
    {
      new ParamDefinition(new Params_Render.Param_ModelRenderMaterial
        {
          Name = "Materials",
          NickName = "M",
          Description = "The resultant list of available materials in the model.",
          Access = GH_ParamAccess.list
        }),
    };

    public override Guid ComponentGuid => new Guid("{B4804676-05F8-4EDD-80AC-7C7227066A6B}");

    public override GH_Exposure Exposure => GH_Exposure.primary;

    protected override Bitmap Icon => BitmapExtension.LoadSVG("QueryMaterials");

    public QueryRenderMaterials()
      : base("Query Model Materials", "Materials", "Query a Rhino document for all available render materials",
             ModuleOptions.ComponentsCategory, ModuleOptions.MaterialsSubcategory)
    { }

    protected override ParamDefinition[] Inputs => inputs;
    protected override ParamDefinition[] Outputs => outputs;

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      // Without a current document nothing is output.
      var doc = CurrentDocument;
      if (doc is null)
        return;

      var paramIndex = 0;
      if (!TryGetData(DA, inputs[paramIndex++].Param.Name, out string name))
        return; // Data retrieval failed for one or more mandatory input parameters.

      var param = Params.Input[0] as Params.Param_MatchText;
      using (ModelManifest.SynchronizedScope(ExpireOnModelEvent))
      {
        // The query is deferred: it is only enumerated by SetDataList inside the synchronized
        // scope, so materials are read while that scope is open. Nested content that is not a
        // RenderMaterial is dropped by OfType.
        IEnumerable<ModelRenderMaterial> llProperties =
          doc.RenderMaterials.SelectMany(x => GetContent(x, null))
             .OfType<RenderMaterial>()
             .Where(x => PassFilter(x, name, param)).Select(x => (ModelRenderMaterial)x);

        // The default material is tested with the base class filter, since it is a
        // ModelRenderMaterial rather than RenderContent, and is placed at the head of the list
        // when it passes.
        if (Query.QueryContent.PassFilter(ModelRenderMaterial.Default, name, param))
          llProperties = llProperties.Prepend(ModelRenderMaterial.Default);

        // Results go as one list to the only output.
        DA.SetDataList(0, llProperties.TakeWhileIsNotEscapeKeyDown(this));
      }
    }
  }
}
