/*
 * Outputs a frozen snapshot of one model content item by calling AsFrozen(true) on it. The
 * component is internal and its exposure is hidden, so Grasshopper does not show it among the
 * category's toolbar components.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Model;
using Rhino.DocObjects;
using RG = Rhino.Geometry;

namespace IOComponents.Rhinoceros.Content
{
    internal class Component_FreezeContent : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public override Guid ComponentGuid => new Guid("{B4217327-58EA-429C-AE7B-020C89C4144F}");
        protected override Bitmap Icon => Grasshopper.My.Resources.Res_GUI.Pause_Symbol_24x24;

        public Component_FreezeContent()
            : base("Freeze Content", "C-Freeze", $"Makes a snapshot of input content and its dependencies." +
                  $"{Environment.NewLine}The resulting content its dependencies will never expire.",
                  ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
        {
        }

        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent { Name = "Content", NickName = "C", Description = "Model Content"})
        };
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent { Name = "Frozen", NickName = "F", Description = "Frozen Content"}),
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;
        /// <summary>
        /// A failed read of Content stops the solve with no output. A null content skips AsFrozen
        /// through the null-conditional call and yields a null Frozen output.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var param = 0;
            if (!TryGetData<ModelContent>(DA, inputs[param++].Param.Name, out var content))
                return;
            var idx = 0;
            TrySetData(DA, outputs[idx++].Param.Name, () => content?.AsFrozen(true));
        }
    }
}
