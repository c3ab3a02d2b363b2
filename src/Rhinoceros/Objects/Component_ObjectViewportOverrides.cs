/*
 * A hidden, obsolete component for per-viewport display mode overrides. SolveInstance turns the
 * incoming model object into attributes and rebuilds the Object output from them. The Viewport and
 * Display Mode outputs are always set to null.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;

namespace IOComponents.Rhinoceros.Objects
{
    [Obsolete]
    public class Component_ObjectViewportOverrides : ZuiComponent
    {
        private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DisplayModeAttribute");

        /// <summary>
        /// Hidden exposure keeps the component out of the toolbar panels. The fixed Guid below is
        /// what identifies it in saved definitions.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.hidden;

        public override Guid ComponentGuid => new Guid("{fbfb5053-dc87-4b5e-a1bd-26c71b9eda55}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectViewportOverrides()
          : base("Viewport Overrides", "Overrides", "Per viewport overrides.",
          ModuleOptions.ComponentsCategory,
          ModuleOptions.ObjectDisplayAttributes)
        { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Object is the only input not marked optional. SolveInstance reads all three in this
        /// order.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
          new ParamDefinition(new Param_ModelObject
          {
            Name = "Object",
            NickName = "O",
            Description = "Model Object"
          }),
          new ParamDefinition(new Param_ModelStandardViewport
          {
            Name = "Viewport",
            NickName = "V",
            Description = "Viewport where to apply the overrides",
            Optional = true,
          }),
          new ParamDefinition(new Param_ObjectDisplayMode
          {
            Name = "Display Mode",
            NickName = "Dm",
            Description = "Mode to apply to the corresponding viewport",
            Optional = true
          }, ParamRelevance.Primary)
        };

        private static readonly ParamDefinition[] outputs =
        {
          new ParamDefinition(new Param_ModelObject
          {
            Name = "Object",
            NickName = "O",
            Description = "Model Object",
          }),
          new ParamDefinition(new Param_ModelStandardViewport
          {
            Name = "Viewport",
            NickName = "V",
            Description = "Viewport where to apply the overrides"
          }),
          new ParamDefinition(new Param_ObjectDisplayMode
          {
            Name = "Display Mode",
            NickName = "Dm",
            Description = "Mode applied to the corresponding viewport"
          }, ParamRelevance.Primary)
        };

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var index = 0;
            // A false result for the object stops the solve before any output is written.
            if (!TryGetData(DA, inputs[index++].Param.Name, out ModelObject obj)) { return; }
            TryGetData(DA, inputs[index++].Param.Name, out ModelViewport viewport);
            TryGetData(DA, inputs[index++].Param.Name, out ModelDisplayMode displayMode);

            // A null object falls back to an empty ModelObject.Attributes, so the Object output is
            // still produced.
            var attributes = obj?.ToAttributes() ?? new ModelObject.Attributes();

            index = 0;
            // The Object output is rebuilt from the attributes, viewed as ModelData.Attributes,
            // rather than passing the input object straight through.
            TrySetData(DA, outputs[index++].Param.Name, () => ((ModelData.Attributes) attributes).ToModelData());
            // The casts give each lambda a concrete return type, because a bare null has no type
            // for the compiler to infer.
            TrySetData(DA, outputs[index++].Param.Name, () => (ModelViewport) null);
            TrySetData(DA, outputs[index++].Param.Name, () => (ModelDisplayMode) null);
        }
    }
}
