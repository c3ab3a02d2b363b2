/*
 * Reads an object's print colour attribute, optionally rebuilds it from a separate source code and
 * colour, and outputs the result with its source and colour. SolveInstance reads inputs by
 * position from the static arrays, so the out types of the TryGetData calls follow the array
 * order. VariableParameterMaintenance labels the Source integer with named choices. A source code
 * that is not an enum member stops the solve with a warning and no outputs.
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
    public class Component_ObjectPrintColor : ZuiComponent
    {
        static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DraftingColorAttribute");

        /// <summary>
        /// Order is fixed: attribute, source integer, colour; SolveInstance reads them by index
        /// with matching out types.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingColor { Name = "Print Colour", NickName = "Pc", Description = "Object Print Colour", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Source", NickName = "S", Description = "Colour Source:\r\n" + $"{ObjectPlotColorSource.PlotColorFromLayer:D}) By Layer\r\n" + $"{ObjectPlotColorSource.PlotColorFromObject:D}) By Object\r\n" + $"{ObjectPlotColorSource.PlotColorFromDisplay:D}) By Display\r\n" + $"{ObjectPlotColorSource.PlotColorFromParent:D}) By Parent", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Colour { Name = "Colour", NickName = "C", Description = "Colour", Optional = true }, ParamRelevance.Primary),
        };

        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingColor { Name = "Print Colour", NickName = "Pc", Description = "Object Print Colour" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Source", NickName = "S", Description = "Colour Source:\r\n" + $"{ObjectPlotColorSource.PlotColorFromLayer:D}) By Layer\r\n" + $"{ObjectPlotColorSource.PlotColorFromObject:D}) By Object\r\n" + $"{ObjectPlotColorSource.PlotColorFromDisplay:D}) By Display\r\n" + $"{ObjectPlotColorSource.PlotColorFromParent:D}) By Parent" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Colour { Name = "Colour", NickName = "C", Description = "Colour" }, ParamRelevance.Primary),
        };

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{bb2047a6-209d-4313-9b94-26ad886b0ec2}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectPrintColor
            () : base("Print Colour", "Print Colour", "Object print colour attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectDraftingAttributes)
        { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        public override void VariableParameterMaintenance()
        {
            base.VariableParameterMaintenance();

            // Looks the Source input up by name, so the named values are only set while that input
            // exists and is still an integer parameter.
            var index = Params.IndexOfInputParam("Source");
            if (index >= 0)
                if (Params.Input[index] is Param_Integer param)
                {
                    // Removing old entries first avoids duplicates when maintenance runs more than
                    // once.
                    param.ClearNamedValues();
                    param.AddNamedValue("By Layer", (int)ObjectPlotColorSource.PlotColorFromLayer);
                    param.AddNamedValue("By Parent", (int)ObjectPlotColorSource.PlotColorFromParent);
                    param.AddNamedValue("By Display", (int)ObjectPlotColorSource.PlotColorFromDisplay);
                    // The menu shows "Custom" for the by-object value, while the parameter
                    // description calls the same number "By Object".
                    param.AddNamedValue("Custom", (int)ObjectPlotColorSource.PlotColorFromObject);
                }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int i = 0;

            // A failed read of the attribute input ends the solve with nothing written.
            if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectDraftingColor draftingColor))
                return;

            TryGetData(DA, inputs[i++].Param.Name, out ObjectPlotColorSource? colorSource);
            TryGetData(DA, inputs[i++].Param.Name, out Color? color);

            // Either part builds a fresh attribute, discarding the incoming one: with only a
            // colour given the source becomes By Object, and with only a source the colour is
            // default(Color), the empty colour, not the incoming attribute's colour.
            if (colorSource != null || color != null)
                draftingColor = new ObjectDraftingColor.Value(colorSource ?? ObjectPlotColorSource.PlotColorFromObject, color ?? default);

            // Integers outside the enum, for example 42, reach this check through the source input
            // and end the solve with a warning.
            if (draftingColor != null)
                if (!Enum.IsDefined(typeof(ObjectPlotColorSource), draftingColor.Source))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{draftingColor.Source}' is not a valid drafting color source value");
                    return;
                }

            i = 0;
            // Parts are taken from the final attribute through null-conditional access, so a null
            // attribute gives null outputs rather than an exception.
            TrySetData(DA, outputs[i++].Param.Name, () => draftingColor);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingColor?.Source);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingColor?.Color);
        }
    }
}
