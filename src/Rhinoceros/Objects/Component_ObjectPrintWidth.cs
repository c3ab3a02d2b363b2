/*
 * Reads an object's print width attribute, optionally rebuilds it from a separate source code and
 * model line width, and outputs the result with its source and width. The static input and output
 * arrays are read by index in SolveInstance, so the out type of each TryGetData call depends on
 * array order. VariableParameterMaintenance attaches named source choices to the Source integer
 * input. A source outside the enum raises a warning and stops the solve before outputs are
 * written.
 */
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Kernel.Parameters;
using Rhino.DocObjects;
using System;
using System.Drawing;

namespace IOComponents.Rhinoceros.Objects
{
    public class Component_ObjectPrintWidth : ZuiComponent
    {
        static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DraftingPrintWidthAttribute");

        /// <summary>
        /// Read by position in SolveInstance: attribute first, then the source integer, then the
        /// width; their order must match the typed reads there.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingLineWidth { Name = "Print Width", NickName = "Pw", Description = "Object Print Width", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer
            {
                Name = "Source",
                NickName = "S",
                Description = "Print Width Source:\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromLayer:D}) By Layer\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromObject:D}) By Object\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromParent:D}) By Parent",
                Optional = true
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelLineWidth { Name = "Width", NickName = "W", Description = "Print Width", Optional = true }, ParamRelevance.Primary),
        };

        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingLineWidth { Name = "Print Width", NickName = "Pw", Description = "Object Print Width" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer
            {
                Name = "Source",
                NickName = "S",
                Description = "Print Width Source:\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromLayer:D}) By Layer\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromObject:D}) By Object\r\n" +
                    $"{ObjectPlotWeightSource.PlotWeightFromParent:D}) By Parent"
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelLineWidth { Name = "Width", NickName = "W", Description = "Print Width" }, ParamRelevance.Primary),
        };

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{52a53903-46bf-42c2-818f-c23344fc53c5}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectPrintWidth
            () : base("Print Width", "Print Width", "Object print width attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectDraftingAttributes)
        { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        public override void VariableParameterMaintenance()
        {
            base.VariableParameterMaintenance();

            // Lookup is by name, so the named values are skipped when the Source input is missing
            // or is not an integer parameter.
            var index = Params.IndexOfInputParam("Source");
            if (index >= 0)
                if (Params.Input[index] is Param_Integer param)
                {
                    // Clearing before adding keeps the list at three entries however often
                    // maintenance runs.
                    param.ClearNamedValues();
                    param.AddNamedValue("By Layer", (int)ObjectPlotWeightSource.PlotWeightFromLayer);
                    param.AddNamedValue("By Parent", (int)ObjectPlotWeightSource.PlotWeightFromParent);
                    // "Custom" is the menu label for the by-object value that the description
                    // lists as "By Object".
                    param.AddNamedValue("Custom", (int)ObjectPlotWeightSource.PlotWeightFromObject);
                }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int i = 0;

            // If the attribute input cannot be read the solve returns without setting any output.
            if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectDraftingLineWidth draftingLineWeight))
                return;

            TryGetData(DA, inputs[i++].Param.Name, out ObjectPlotWeightSource? lineWeightSource);
            TryGetData(DA, inputs[i++].Param.Name, out ModelLineWidth width);

            // Either part replaces the incoming attribute instead of merging: with only a source
            // given the width is 0, the incoming attribute's width is dropped, and a missing
            // source falls back to By Object; the width is unwrapped through its Value property.
            if (lineWeightSource != null || width != null)
                draftingLineWeight = new ObjectDraftingLineWidth.Value(lineWeightSource ?? ObjectPlotWeightSource.PlotWeightFromObject, width?.Value ?? 0);

            // An arbitrary integer such as 7 that is not an enum member triggers the warning and
            // leaves every output unset.
            if (draftingLineWeight != null)
                if (!Enum.IsDefined(typeof(ObjectPlotWeightSource), draftingLineWeight.Source))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{draftingLineWeight.Source}' is not a valid print width color source value");
                    return;
                }

            i = 0;
            // Null-conditional access means a null attribute produces null source and width
            // outputs instead of throwing.
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLineWeight);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLineWeight?.Source);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLineWeight?.Width);
        }
    }
}
