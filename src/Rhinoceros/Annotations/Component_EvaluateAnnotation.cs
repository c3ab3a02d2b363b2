/*
 * Takes a piece of geometry, casts it to a Rhino annotation and outputs the annotation's text with
 * its text-field expressions evaluated. Fields are evaluated against the document of the
 * referenced Rhino object when the input points to one, and otherwise against the active Rhino
 * document. Input that cannot be cast raises an error message and outputs no text.
 */
using System;
using System.Drawing;

using Rhino.Geometry;
using Rhino.Display;
using Rhino.Runtime;

using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;

using IOComponents.Properties;
using Grasshopper;
using Grasshopper.Kernel.Parameters;

namespace IOComponents.Rhinoceros.Annotations
{
    public class Component_EvaluateAnnotation : ZuiComponent
    {
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_Geometry { Name = "Annotation", NickName = "A", Description = "The annotation to evaluate" })
        };
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_String { Name = "Text", NickName = "T", Description = "The evaluated text of the annotation"})
        };

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{8e9ce0ba-8819-48fe-bc74-9b139914f219}");

        protected override Bitmap Icon => Resources.EvaluateAnnotation_24x24;

        public Component_EvaluateAnnotation() : base("Evaluate Annotation Text", "Evaluate", "Get the annotation text with the text field expressions evaluated", ModuleOptions.ComponentsCategory, ModuleOptions.AnnotationsSubcategory) { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int index = 0;
            if (!TryGetData(DA, inputs[index++].Param.Name, out IGH_GeometricGoo goo)) return;
            // A null input produces no output at all.
            if (goo == null) return;

            string txtOut = null;
            if (goo.CastTo(out AnnotationBase annotation))
            {
                Rhino.RhinoDoc doc = null;
                // The object reference is created only to find its document and is disposed right
                // after.
                if (goo is IGH_GeometricGooWithObjRef objRefGoo)
                    using (var objRef = objRefGoo.GetObjRef()) 
                        doc = objRef?.Document;

                // PlainTextWithFields keeps the raw field expressions, which TryFormat evaluates
                // against the chosen document into txtOut.
                TextFields.TryFormat(annotation.PlainTextWithFields, doc ?? Instances.ActiveRhinoDoc, out txtOut);
            }
            else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{goo}' is not a valid annotation type.");

            // This runs even after a cast error, in which case the Text output receives null.
            TrySetData(DA, outputs[0].Param.Name, () => txtOut);
        }
    }
}
