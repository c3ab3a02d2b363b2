/*
 * Merges object drafting attributes. A drafting value is broken into linetype, linetype scale,
 * print colour, print width and draw order, and each of these can be overridden by its own input.
 * The merged set is then output whole and split back into parts. SolveInstance reads inputs and
 * writes outputs by the names stored in the two static arrays, stepping an index through them. The
 * order of the arrays must therefore match the order of the reads and writes.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Drafting.Params;
using Grasshopper.Rhinoceros.Model.Params;

namespace IOComponents.Rhinoceros.Objects
{
    public class Component_ObjectDraftingAttributes : ZuiComponent
    {
        private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DraftingAttribute");

        public override GH_Exposure Exposure => GH_Exposure.tertiary;

        public override Guid ComponentGuid => new Guid("{3ec83758-5dcf-4f26-9400-f8232f471b88}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectDraftingAttributes()
          : base("Drafting Attributes", "Drafting", "Object drafting attributes",
          ModuleOptions.ComponentsCategory,
          ModuleOptions.ObjectDraftingAttributes)
        { }

        /// <summary>
        /// The first entry is marked Binding and the rest Primary or Secondary. Every input is
        /// optional, and this order is the order in which SolveInstance reads them.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
          new ParamDefinition(new Param_ObjectDrafting
          {
            Name = "Drafting",
            NickName = "Dr",
            Description = "Object Drafting Attributes",
            Optional = true,
          }, ParamRelevance.Binding),
          new ParamDefinition(new Param_ObjectDraftingLinetype
          {
            Name = "Linetype",
            NickName = "L",
            Description = "Object Linetype",
            Optional = true
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Number
          {
            Name = "Linetype Scale",
            NickName = "S",
            Description = "Object Linetype Scale",
            Optional = true
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_ObjectDraftingColor
          {
            Name = "Print Colour",
            NickName = "Pc",
            Description = "Object Print Colour",
            Optional = true
          }, ParamRelevance.Secondary),
          new ParamDefinition(new Param_ObjectDraftingLineWidth
          {
            Name = "Print Width",
            NickName = "Pw",
            Description = "Object Print Width",
            Optional = true
          }, ParamRelevance.Secondary),
          new ParamDefinition(new Param_Integer()
          {
            Name = "Draw Order",
            NickName = "Do",
            Description = "Object Draw order",
            Optional = true
          }, ParamRelevance.Secondary),
        };

        /// <summary>
        /// Mirrors the inputs one for one, so each part can be read back after the merge.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
          new ParamDefinition(new Param_ObjectDrafting
          {
            Name = "Drafting",
            NickName = "Dr",
            Description = "Object Drafting Attributes"
          }, ParamRelevance.Binding),
          new ParamDefinition(new Param_ObjectDraftingLinetype
          {
            Name = "Linetype",
            NickName = "L",
            Description = "Object Linetype"
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Number
          {
            Name = "Linetype Scale",
            NickName = "S",
            Description = "Object Linetype Scale"
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_ObjectDraftingColor
          {
            Name = "Print Colour",
            NickName = "Pc",
            Description = "Object Print Colour"
          }, ParamRelevance.Secondary),
          new ParamDefinition(new Param_ObjectDraftingLineWidth
          {
            Name = "Print Width",
            NickName = "Pw",
            Description = "Object Print Width"
          }, ParamRelevance.Secondary),
          new ParamDefinition(new Param_Integer()
          {
            Name = "Draw Order",
            NickName = "Do",
            Description = "Object Draw order"
          }, ParamRelevance.Secondary),
        };

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var index = 0;
            // If this first read reports false, the solve ends before any output is set. The reads
            // after it fill what they can and leave the rest null.
            if (!TryGetData(DA, inputs[index++].Param.Name, out ObjectDrafting draft)) { return; }
            TryGetData(DA, inputs[index++].Param.Name, out ObjectDraftingLinetype linetype);
            TryGetData(DA, inputs[index++].Param.Name, out double? linetypeScale);
            TryGetData(DA, inputs[index++].Param.Name, out ObjectDraftingColor printColor);
            TryGetData(DA, inputs[index++].Param.Name, out ObjectDraftingLineWidth printWidth);
            TryGetData(DA, inputs[index++].Param.Name, out int? drawOrder);

            // With no drafting value, the merge starts from the default of the attributes type, so
            // only the explicit inputs below contribute.
            var attributes = draft?.ToAttributes() ?? default;
            // Each non-null input overwrites one field and keeps the others from the drafting
            // value. For example, a drafting value with linetype scale 2 plus a Draw Order of 5
            // yields scale 2 and order 5, with linetype, print colour and print width unchanged.
            if (printColor is not null) { attributes.Color = printColor; }
            if (printWidth is not null) { attributes.LineWidth = printWidth; }
            if (linetype is not null) { attributes.Linetype = linetype; }
            if (linetypeScale != null) { attributes.LineScale = linetypeScale; }
            if (drawOrder is not null) { attributes.Order = drawOrder; }

            // The index restarts at zero so the writes walk the outputs array in its own order:
            // the merged attributes first, then each part in turn.
            index = 0;
            TrySetData(DA, outputs[index++].Param.Name, () => attributes);
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.Linetype);
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.LineScale);
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.Color);
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.LineWidth);
            TrySetData(DA, outputs[index++].Param.Name, () => attributes.Order);
        }
    }
}
