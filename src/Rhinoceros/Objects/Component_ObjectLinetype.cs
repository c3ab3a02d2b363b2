/*
 * Reads an object's drafting linetype attribute, optionally rebuilds it from a separate source
 * code and model linetype, and outputs the result with its two parts. Inputs and outputs live in
 * static arrays that SolveInstance walks by position, so each TryGetData out type must match the
 * parameter at that index. VariableParameterMaintenance gives the Source input named choices. A
 * source outside the enum stops the solve with a warning before any output is set.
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
    public class Component_ObjectLinetype : ZuiComponent
    {
        static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DraftingLinetypeAttribute");

        /// <summary>
        /// Shared by every instance and read by position in SolveInstance: index 0 is the
        /// attribute, 1 the source as an integer, 2 the model linetype; reordering entries breaks
        /// the typed reads.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingLinetype { Name = "Linetype", NickName = "L", Description = "Object Linetype", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Source", NickName = "S", Description = "Linetype Source:\r\n" + $"{ObjectLinetypeSource.LinetypeFromLayer:D}) By Layer\r\n" + $"{ObjectLinetypeSource.LinetypeFromObject:D}) By Object\r\n" + $"{ObjectLinetypeSource.LinetypeFromParent:D}) By Parent", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelLinetype { Name = "Model Linetype", NickName = "L", Description = "The Rhino model linetype", Optional = true }, ParamRelevance.Primary),
        };

        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ObjectDraftingLinetype { Name = "Linetype", NickName = "L", Description = "Object Linetype" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Integer { Name = "Source", NickName = "S", Description = "Linetype Source:\r\n" + $"{ObjectLinetypeSource.LinetypeFromLayer:D}) By Layer\r\n" + $"{ObjectLinetypeSource.LinetypeFromObject:D}) By Object\r\n" + $"{ObjectLinetypeSource.LinetypeFromParent:D}) By Parent" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelLinetype { Name = "Model Linetype", NickName = "L", Description = "The Rhino model linetype" }, ParamRelevance.Primary),
        };

        public override GH_Exposure Exposure => GH_Exposure.tertiary;
        public override Guid ComponentGuid => new Guid("{41995f16-087e-425a-97c4-ec4fa0f78e1c}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectLinetype
            () : base("Object Linetype", "Object Linetype", "Object linetype attributes", ModuleOptions.ComponentsCategory, ModuleOptions.ObjectDraftingAttributes)
        { }

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        public override void VariableParameterMaintenance()
        {
            // The Source input is found by name, so nothing happens if it was removed or is no
            // longer an integer parameter.
            base.VariableParameterMaintenance();

            var index = Params.IndexOfInputParam("Source");
            if (index >= 0)
                if (Params.Input[index] is Param_Integer param)
                {
                    // Clearing first keeps repeated maintenance calls from stacking duplicate
                    // named values on the same parameter.
                    param.ClearNamedValues();
                    param.AddNamedValue("By Layer", (int)ObjectLinetypeSource.LinetypeFromLayer);
                    param.AddNamedValue("By Parent", (int)ObjectLinetypeSource.LinetypeFromParent);
                    param.AddNamedValue("By Object", (int)ObjectLinetypeSource.LinetypeFromObject);
                }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int i = 0;

            // Without a usable attribute input the solve ends here and no output is written.
            if (!TryGetData(DA, inputs[i++].Param.Name, out ObjectDraftingLinetype draftingLinetype))
                return;

            TryGetData(DA, inputs[i++].Param.Name, out ObjectLinetypeSource? linetypeSource);
            TryGetData(DA, inputs[i++].Param.Name, out ModelLinetype linetype);

            // Either part replaces the incoming attribute rather than merging with it: with only
            // Source = By Layer the result is (By Layer, Continuous), even if the attribute input
            // carried another linetype; a missing source falls back to By Object.
            if (linetypeSource != null || linetype != null)
                draftingLinetype = new ObjectDraftingLinetype.Value(linetypeSource ?? ObjectLinetypeSource.LinetypeFromObject, linetype ?? ModelLinetype.Continuous);

            // The source can arrive as any integer, so a value such as 99 that names no enum
            // member produces a warning and leaves every output unset.
            if (draftingLinetype != null)
                if (!Enum.IsDefined(typeof(ObjectLinetypeSource), draftingLinetype.Source))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{draftingLinetype.Source}' is not a valid drafting lintype source value");
                    return;
                }

            i = 0;
            // Null-conditional access lets a null attribute yield null parts instead of throwing.
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLinetype);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLinetype?.Source);
            TrySetData(DA, outputs[i++].Param.Name, () => draftingLinetype?.Linetype);
        }
    }
}
