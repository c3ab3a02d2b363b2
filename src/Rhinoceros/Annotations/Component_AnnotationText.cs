/*
 * Reads an annotation, duplicates it, and applies optional overrides for its text, view
 * orientation, text location and wrapping before outputting the changed copy together with the
 * values it ends up with. SolveInstance reads the inputs in array order and then branches on the
 * annotation's runtime type. Text entities, leaders and dimensions each keep their orientation in
 * a different dimension style field and support a different set of overrides. An override a type
 * cannot take raises a warning rather than an error.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations
{
    public class Component_AnnotationText : ZuiComponent
    {
        /// <summary>
        /// SolveInstance reads these through a running index, so reordering this array changes
        /// which variable receives each value. Only Annotation must be present; the other values
        /// land in nullable or reference variables, and null leaves that property as it is.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[6]
        {
            new ParamDefinition(new Param_Geometry { Name="Annotation" , NickName="A", Description="The annotation"}),
            new ParamDefinition(new Param_String { Name= "Text", NickName="T", Description="Text to be displayed in the annotation", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean { Name= "View Oriented", NickName="Vo", Description="Display annotation text oriented always to view", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Point { Name= "Location", NickName="L", Description="Annotation text location" , Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Boolean { Name = "Wrap Text", NickName = "Wt", Description = "Enable/Disable text wrapping" , Optional = true }, ParamRelevance.Tertiary),
            new ParamDefinition(new Param_Number { Name = "Wrap Width", NickName = "Ww", Description = "Text wrapping width" , Optional = true }, ParamRelevance.Tertiary),
        };
        /// <summary>
        /// Outputs are written with the same running-index pattern, so this order must match the
        /// TrySetData calls at the end of SolveInstance.
        /// </summary>
        static readonly ParamDefinition[] outputs = new ParamDefinition[6]
        {
            new ParamDefinition(new Param_Geometry { Name="Annotation", NickName="A", Description="The annotation" }),
            new ParamDefinition(new Param_String() { Name="Text", NickName="T", Description="Text displayed in the annotation" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean() { Name="View Oriented" , NickName="Vo", Description="Display annotation text oriented always to view" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Point() { Name="Location", NickName="L", Description="Annotation text location", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_Boolean { Name = "Wrap Text", NickName = "Wt", Description = "Enable/Disable text wrapping" }, ParamRelevance.Tertiary),
            new ParamDefinition(new Param_Number { Name = "Wrap Width", NickName = "Ww", Description = "Text wrapping width" }, ParamRelevance.Tertiary),
        };

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{08877DC8-0192-4052-AA81-EB9092BC2B9D}");
        protected override Bitmap Icon => Properties.Resources.AssignTextOverride_24x24;

        public Component_AnnotationText() : base("Annotation Text Overrides", "A-Text", "Manage annotation text attributes", ModuleOptions.ComponentsCategory, "Annotations") { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // ii advances once per read so each TryGetData names the parameter at the matching
            // position in inputs.
            int ii = 0;
            if (!TryGetData(DA, inputs[ii++].Param.Name, out IGH_GeometricGoo goo1))
                return;
            // If a direct cast fails, the goo's script variable is tried as a fallback.
            if (!goo1.CastTo<AnnotationBase>(out AnnotationBase ann))
                ann = goo1.ScriptVariable() as AnnotationBase;
            // Later steps mutate the annotation, so working on a duplicate keeps the upstream
            // object unchanged; a null ann stays null here.
            ann = ann?.Duplicate() as AnnotationBase;

            if (ann != null)
            {
                // The Grasshopper wrapper's style takes precedence over the annotation's parent
                // dimension style, and it is reattached to the new wrapper below.
                ModelAnnotationStyle style = (goo1 as GH_AnnotationBase)?.Style ?? ann.ParentDimensionStyle;
                if (!TryGetData(DA, inputs[ii++].Param.Name, out string text)) return;
                if (!TryGetData(DA, inputs[ii++].Param.Name, out bool? oriented)) return;
                if (!TryGetData(DA, inputs[ii++].Param.Name, out Point3d? location)) return;
                if (!TryGetData(DA, inputs[ii++].Param.Name, out bool? textWrap)) return;
                if (!TryGetData(DA, inputs[ii++].Param.Name, out double? wrapWidth)) return;

                GH_AnnotationBase goo = null;

                switch (ann)
                {
                    case TextEntity te:
                        // Text is assigned only when it differs from the current plain text with
                        // fields, so an echoed value leaves the entity untouched.
                        if (text != null && text != te.PlainTextWithFields)
                            te.PlainText = text;

                        // Moves the plane origin to the location's projection and keeps the axes.
                        // For example, a world XY plane and location (5,3,10) give parameters
                        // (5,3) and a new origin at (5,3,0).
                        if (location.HasValue && te.Plane.ClosestParameter(location.Value, out double u, out double v))
                            te.Plane = new Plane(te.Plane.PointAt(u, v), te.Plane.XAxis, te.Plane.YAxis);

                        // The location output is the resulting origin, even when no location was
                        // supplied.
                        location = te.Plane.Origin;
                        // The style object is disposed when this block ends, after
                        // SetOverrideDimStyle has been given it.
                        using (var style_ = te.DimensionStyle)
                        {
                            if (oriented.HasValue)
                            {
                                // True maps to InView and false to InPlane; with no input, the
                                // output reports whether the current style is InView.
                                style_.TextOrientation = oriented.Value ? TextOrientation.InView : TextOrientation.InPlane;
                                // Marking the field as overridden before SetOverrideDimStyle makes
                                // the orientation an override on this entity.
                                style_.SetFieldOverride(DimensionStyle.Field.TextOrientation);
                                te.SetOverrideDimStyle(style_);
                            }
                            else oriented = style_.TextOrientation == TextOrientation.InView;
                        }

                        // Wrap flag and width are set before WrapText so the reflow uses the new
                        // width; with wrapping off, no reflow happens.
                        if (textWrap.HasValue) te.TextIsWrapped = textWrap.Value;
                        if (wrapWidth.HasValue) te.FormatWidth = wrapWidth.Value;
                        if (te.TextIsWrapped)
                            te.WrapText();

                        goo = new GH_TextEntity(te, style);
                        break;

                    case Leader le:
                        if (text != null && text != le.PlainTextWithFields)
                            le.PlainText = text;

                        // Location is not applied to leaders and is never reassigned here, so the
                        // location output repeats the input value, or null when none was given.
                        if (location.HasValue)
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'Text Location' is not supported on {ann.AnnotationType}");

                        using (var style_ = le.DimensionStyle)
                        {
                            if (oriented.HasValue)
                            {
                                // Leaders keep their orientation in LeaderTextOrientation, so
                                // reading and overriding that field mirrors the text entity
                                // branch.
                                style_.LeaderTextOrientation = oriented.Value ? TextOrientation.InView : TextOrientation.InPlane;
                                style_.SetFieldOverride(DimensionStyle.Field.LeaderTextOrientation);
                                le.SetOverrideDimStyle(style_);
                            }
                            else oriented = style_.LeaderTextOrientation == TextOrientation.InView;
                        }

                        if (textWrap.HasValue) le.TextIsWrapped = textWrap.Value;
                        if (wrapWidth.HasValue) le.FormatWidth = wrapWidth.Value;
                        if (le.TextIsWrapped)
                            le.WrapText();

                        goo = new GH_Leader(le, style);
                        break;

                    case Dimension de:
                        // Dimensions are compared against PlainUserText rather than
                        // PlainTextWithFields.
                        if (text != null && de.PlainUserText != text)
                            de.PlainText = text;

                        // TextPosition holds plane parameters, so the projected (u, v) is stored
                        // directly as a 2D point.
                        if (location.HasValue && de.Plane.ClosestParameter(location.Value, out u, out v))
                            de.TextPosition = new Point2d(u, v);

                        // Converts the stored 2D text position back to a 3D point for the location
                        // output.
                        location = de.Plane.PointAt(de.TextPosition.X, de.TextPosition.Y);
                        using (var style_ = de.DimensionStyle)
                        {
                            if (oriented.HasValue)
                            {
                                style_.DimTextOrientation = oriented.Value ? TextOrientation.InView : TextOrientation.InPlane;
                                style_.SetFieldOverride(DimensionStyle.Field.DimTextOrientation);
                                de.SetOverrideDimStyle(style_);
                            }
                            else oriented = style_.DimTextOrientation == TextOrientation.InView;
                        }

                        // Wrapping is never applied to dimensions. The wrap outputs still report
                        // the dimension's own TextIsWrapped and FormatWidth.
                        if (textWrap.HasValue)
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'Wrap Text' is not supported on {ann.AnnotationType}");

                        if (wrapWidth.HasValue)
                            AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'Wrap Width' is not supported on {ann.AnnotationType}");

                        // Dimension has several subtypes, so the general converter chooses the
                        // wrapper. The style is set only when conversion succeeds; otherwise goo
                        // stays null.
                        if (GH_Convert.ToGHAnnotationBase(ann, GH_Conversion.Primary, ref goo))
                            goo.Style = style;
                        break;
                    default:
                        // Returns before any output is set, so unknown annotation kinds produce
                        // only this warning.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Unknown conversion from {goo1.TypeName} to Annotation.");
                        return;
                }

                // Reset so ii now walks the outputs array in the same positional way.
                ii = 0;
                TrySetData(DA, outputs[ii++].Param.Name, () => goo);
                // The null-conditional guards the case where the dimension conversion left goo
                // null, in which case these outputs receive null.
                TrySetData(DA, outputs[ii++].Param.Name, () => goo?.PlainText);
                TrySetData(DA, outputs[ii++].Param.Name, () => oriented);
                TrySetData(DA, outputs[ii++].Param.Name, () => location);
                // Reads wrap state back from the wrapped value, so the outputs show the settings
                // as they stand after any override.
                TrySetData(DA, outputs[ii++].Param.Name, () => goo?.Value.TextIsWrapped);
                TrySetData(DA, outputs[ii++].Param.Name, () => goo?.Value.FormatWidth);
            }
            else AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {goo1.TypeName} to Annotation.");
        }
    }
}
