/*
 * Builds or takes apart an object display colour. An incoming display colour is either passed
 * through unchanged or replaced by one built from a colour source number and a colour, and the
 * result is split back into its source and colour outputs. SolveInstance reads and writes by the
 * names held in the static definition arrays, so the order of those arrays decides which variable
 * each read fills. VariableParameterMaintenance attaches the named choices to the Source input
 * after the base class has done its maintenance.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Display;
using Grasshopper.Rhinoceros.Display.Params;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Objects
{
    public class Component_ObjectDisplayColor : ZuiComponent
    {
        private static readonly Bitmap _icon24x24 = BitmapExtension.LoadSVG("DisplayColorAttribute");

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        public override Guid ComponentGuid => new Guid("{7fe5b7ab-f156-48e2-bc80-b97a046e109f}");

        protected override Bitmap Icon => _icon24x24;

        public Component_ObjectDisplayColor()
          : base("Display Colour", "Display Colour", "Object display colour attributes",
          ModuleOptions.ComponentsCategory,
          ModuleOptions.ObjectDisplayAttributes)
        { }

        /// <summary>
        /// SolveInstance reads these in array order. The :D format in the Source description prints
        /// each enum member as its integer value, so users see the numbers they must type.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
          new ParamDefinition(new Param_ObjectDisplayColor
          {
            Name = "Display Colour",
            NickName = "Dc",
            Description = "Object Display Colour",
            Optional = true,
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Integer
          {
            Name = "Source",
            NickName = "S",
            Description = "Colour Source:\r\n" +
                $"{ObjectColorSource.ColorFromLayer:D}) By Layer\r\n" +
                $"{ObjectColorSource.ColorFromObject:D}) By Object\r\n" +
                $"{ObjectColorSource.ColorFromMaterial:D}) By Material\r\n" +
                $"{ObjectColorSource.ColorFromParent:D}) By Parent",
            Optional = true
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Colour
          {
              Name   = "Colour",
              NickName = "C",
              Description = "Colour",
              Optional = true,
          }, ParamRelevance.Primary)
        };

        private static readonly ParamDefinition[] outputs =
        {
          new ParamDefinition(new Param_ObjectDisplayColor
          {
            Name = "Display Colour",
            NickName = "Dc",
            Description = "Object Display Colour",
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Integer
          {
            Name = "Source",
            NickName = "S",
            Description = "Colour Source:\r\n" +
                $"{ObjectColorSource.ColorFromLayer:D}) By Layer\r\n" +
                $"{ObjectColorSource.ColorFromObject:D}) By Object\r\n" +
                $"{ObjectColorSource.ColorFromMaterial:D}) By Material\r\n" +
                $"{ObjectColorSource.ColorFromParent:D}) By Parent",
          }, ParamRelevance.Primary),
          new ParamDefinition(new Param_Colour
          {
            Name = "Colour",
            NickName = "C",
            Description = "Colour",
          }, ParamRelevance.Primary)
        };

        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Runs the base maintenance first, then looks Source up by name. If no input has that
        /// name, or it is not an integer parameter, nothing is changed.
        /// </summary>
        public override void VariableParameterMaintenance()
        {
            base.VariableParameterMaintenance();

            var source = Params.IndexOfInputParam("Source");
            if (source >= 0 && Params.Input[source] is Param_Integer param)
            {
                // Clearing first stops repeated maintenance calls from stacking duplicate named
                // values. Note that ColorFromObject is offered under the label Custom.
                param.ClearNamedValues();
                param.AddNamedValue("By Layer", (int)ObjectColorSource.ColorFromLayer);
                param.AddNamedValue("By Parent", (int)ObjectColorSource.ColorFromParent);
                param.AddNamedValue("By Material", (int)ObjectColorSource.ColorFromMaterial);
                param.AddNamedValue("Custom", (int)ObjectColorSource.ColorFromObject);
            }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var index = 0;
            // If this first read reports false, the method returns before any output is set. Later
            // reads may fail and leave their nullable values null.
            if (!TryGetData(DA, inputs[index++].Param.Name, out ObjectDisplayColor displayColor)) { return; }
            TryGetData(DA, inputs[index++].Param.Name, out ObjectColorSource? source);
            TryGetData(DA, inputs[index++].Param.Name, out Color? color);

            // Either override replaces the incoming value completely. For example, with only a
            // colour given, the result is that colour with source ColorFromObject, whatever the
            // incoming source was. With only a source given, the colour becomes default(Color).
            if (source is not null || color is not null)
            {
                displayColor = new ObjectDisplayColor.Value(source ?? ObjectColorSource.ColorFromObject, color ?? default);
            }

            // A source number such as 99 that names no ObjectColorSource member raises a warning
            // and ends the solve with every output unset. A null display colour skips this check.
            if ((displayColor is not null) &&
                !Enum.IsDefined(typeof(ObjectColorSource), displayColor.Source))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{displayColor.Source}' is not a valid display color source value");
                return;
            }

            // The index restarts so outputs are filled in the order of the outputs array. The
            // null-conditional reads leave Source and Colour null when there is no display colour.
            index = 0;
            TrySetData(DA, outputs[index++].Param.Name, () => displayColor);
            TrySetData(DA, outputs[index++].Param.Name, () => displayColor?.Source);
            TrySetData(DA, outputs[index++].Param.Name, () => displayColor?.Color);
        }
    }
}
