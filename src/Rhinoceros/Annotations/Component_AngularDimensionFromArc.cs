/*
 * Builds or edits a Rhino angular dimension from an arc guide in a Grasshopper component.
 * SolveInstance reads the optional inputs in the order of the inputs array. It gathers the
 * existing dimension's style overrides and layers each settings group onto them. Only when some
 * input other than the dimension has a value does it duplicate or create a dimension, fit it to
 * the arc and offset, and reapply style, overrides and text. The result is then split back into
 * the same fields through the outputs array, whose order mirrors the inputs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations
{
    /// <summary>
    /// Represents an angle dimension constructed from an arc.
    /// </summary>
    public sealed class Component_AngularDimensionFromArc : Component_Annotation
    {
        /// <summary>
        /// SolveInstance reads these by incrementing an index, so the order of entries here must
        /// match the order of its TryGetData calls.
        /// </summary>
        private static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Param_AngularDimension() { Name = "Angle Dimension", NickName = "D", Description = "The Rhino anglular dimension", Optional = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Arc() { Name = "Arc", NickName = "A", Description = "Arc guide", Optional = true, Hidden = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Number() { Name = "Offset", NickName = "O", Description = "Dimension offset", Optional = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_String() { Name = "Text Override", NickName = "T",Description = "Dimension text. If left empty the length of the dimension will be used.",Optional = true}, ParamRelevance.Secondary),
            new ParamDefinition(new Param_ModelAnnotationStyle() { Name = "Style", NickName = "As", Description = "The annotation style.", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_AnnotationTextSettings() { Name = "Text Settings", NickName = "Te", Description = "Text Settings", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationDimensionSettings() { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationArrowSettings() { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationUnitsSettings() { Name = "Units Settings", NickName = "Un", Description = "Units Settings", Optional = true }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationToleranceSettings() { Name = "Tolerance Settings", NickName = "To",Description = "Tolerance Settings",Optional = true}, ParamRelevance.Secondary),
        };

        /// <summary>
        /// Written by the same index scheme as the inputs, so entry order must match the TrySetData
        /// calls at the end of SolveInstance.
        /// </summary>
        private static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Param_AngularDimension() { Name = "Angle Dimension", NickName = "D", Description = "The Rhino anglular dimension" }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Arc() { Name = "Arc", NickName = "A", Description = "Arc guide", Hidden = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Number() { Name = "Offset", NickName = "O", Description = "Dimension offset" }, ParamRelevance.Binding),
            new ParamDefinition(new Param_String() { Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the length of the dimension will be used." }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_ModelAnnotationStyle() { Name = "Style", NickName = "As", Description = "The annotation style." }, ParamRelevance.Primary),
            new ParamDefinition(new Param_AnnotationTextSettings() { Name = "Text Settings", NickName = "Te", Description = "Text Settings" }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationDimensionSettings() { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings" }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationArrowSettings() { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings" }, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationUnitsSettings() { Name = "Units Settings", NickName = "Un", Description = "Units Settings"}, ParamRelevance.Secondary),
            new ParamDefinition(new Param_AnnotationToleranceSettings() { Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings" }, ParamRelevance.Secondary),
        };

        /// <inheritdoc />
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        /// <inheritdoc />
        public override Guid ComponentGuid => new Guid("{14a26cd3-abe2-4651-b1f9-0b9177bcc220}");

        /// <inheritdoc />
        protected override ParamDefinition[] Inputs => inputs;

        /// <inheritdoc />
        protected override ParamDefinition[] Outputs => outputs;

        /// <inheritdoc />
        protected override Bitmap Icon => BitmapExtension.LoadSVG("ArcDimension");

        /// <summary>
        /// Passes an explicit category and the "Annotations" subcategory, so the base constructor's
        /// null fallbacks are not used.
        /// </summary>
        public Component_AngularDimensionFromArc() : base("Angle Dimension (Arc)", "DimAngle-A", "Angle Dimension From Arcs", ModuleOptions.ComponentsCategory, "Annotations") { }

        /// <inheritdoc />
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each read below uses inputs[i++], so i walks the inputs array in declaration order.
            int i = 0;

            // A false result from any read ends the solve before any output is set.
            if (!TryGetData(DA, inputs[i++].Param.Name, out GH_AngularDimension dimension)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out Arc? arc)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out double? offset)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out string text)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out ModelAnnotationStyle style)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out AnnotationTextSettings textSettings)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out AnnotationDimensionSettings dimSettings)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out AnnotationArrowSettings arrowSettings)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out AnnotationUnitsSettings unitsSettings)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out AnnotationToleranceSettings tolSettings)) return;

            // Null when no dimension was supplied.
            DimensionStyle dimOverrides = dimension?.GetOverrides();

            // Each group gets the overrides by ref, so a call may replace the reference as well as
            // change it.
            textSettings?.GetDimensionStyle(ref dimOverrides);
            dimSettings?.GetDimensionStyle(ref dimOverrides);
            arrowSettings?.GetDimensionStyle(ref dimOverrides);
            unitsSettings?.GetDimensionStyle(ref dimOverrides);
            tolSettings?.GetDimensionStyle(ref dimOverrides);

            // The dimension itself is not in this check, so a dimension given alone skips the
            // rebuild and is only split into the outputs.
            if (AnyHasValue(arc, offset, text, style, textSettings, dimSettings, arrowSettings, unitsSettings, tolSettings))
            {
                // Editing a duplicate leaves the input dimension's geometry untouched.
                var newDim = dimension?.Value?.Duplicate() as AngularDimension;
                if (newDim == null)
                {
                    // A missing offset becomes 0, and later code reads offset.Value from here on.
                    offset = offset.GetValueOrDefault();
                    // Starts from a quarter arc on WorldXY whose radius is the offset, kept above
                    // zero by double.Epsilon. For offset 5 the radius is 5 and the second argument
                    // is max(0, 5 - 5) = 0.
                    newDim = new AngularDimension(new Arc(new Circle(Plane.WorldXY, Math.Max(offset.Value, double.Epsilon)), Math.PI / 2), Math.Max(0, offset.Value - Math.Max(offset.Value, double.Epsilon)));

                    // For a zero or negative offset the dimension line point is set to the origin,
                    // so the distance check below gives o = 0.
                    if (offset.Value < double.Epsilon) newDim.DimlinePoint = Point2d.Origin;
                }

                if (arc == null)
                {
                    // Without an arc input, the guide arc is rebuilt from the dimension's own
                    // points in its plane.
                    var d = newDim.DimlinePoint;
                    var c = newDim.CenterPoint;
                    // o is the radius of the rebuilt arc.
                    var o = d.DistanceTo(c);

                    // When the dimension line sits on the center, the arrow points are not used
                    // and the definition points give the angles instead.
                    var a = (o == 0 ? newDim.DefPoint1 : newDim.ArrowPoint1);
                    var b = (o == 0 ? newDim.DefPoint2 : newDim.ArrowPoint2);

                    // Angles are measured from the origin of the plane's 2D coordinates.
                    var startAngle = Math.Atan2(a.Y, a.X);
                    var endAngle = Math.Atan2(b.Y, b.X);
                    // Makes the interval increasing. For start 3.0 and end -3.0, end becomes about
                    // 3.28, a sweep of about 0.28 rad. Equal angles give a full turn.
                    if (endAngle <= startAngle) endAngle += 2.0 * Math.PI;
                    var interval = new Interval(startAngle, endAngle);
                    arc = new Arc(new Circle(newDim.Plane, o), interval);
                }

                // An invalid plane stops the solve with an error, and no outputs are set.
                if (arc.Value.Plane.IsValid)
                {
                    newDim.Plane = arc.Value.Plane;

                    var newArc = arc.Value;
                    // The offset arc keeps the guide's angles and grows its radius by the offset.
                    newArc.Radius += offset.GetValueOrDefault();
                    // A nonzero offset fits the dimension with the guide's end points and the
                    // offset arc's end and mid points. Otherwise it is fitted from the guide's
                    // center, ends and midpoint alone.
                    if (Math.Abs(newArc.Radius - arc.Value.Radius) >
                        Rhino.RhinoMath.ZeroTolerance)
                        newDim.AdjustFromPoints(arc.Value.Plane,
                            arc.Value.StartPoint, arc.Value.EndPoint,
                            newArc.StartPoint, newArc.EndPoint, newArc.MidPoint);
                    else
                        newDim.AdjustFromPoints(arc.Value.Plane,
                            arc.Value.Center, arc.Value.StartPoint,arc.Value.EndPoint, arc.Value.MidPoint);
                }
                else
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Arc plane is not valid.");
                    return;
                }
                
                // A Style input wins over the style of the incoming dimension.
                dimension = new GH_AngularDimension(newDim, style ?? dimension?.Style);
                // The parent style is set before the overrides below, so the overrides still apply
                // on top of it.
                if (dimension.Style != null)
                    dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle(null);

                // The combined overrides from the incoming dimension and all settings groups are
                // applied here.
                dimension.SetOverrides(dimOverrides);

                // A null text keeps the current text. An empty string is still assigned.
                if (text != null) dimension.PlainText = text;
                // Wraps the text again after any geometry or text change, but only for dimensions
                // whose text is already wrapped.
                if (dimension?.Value?.TextIsWrapped == true) dimension.Value.WrapText();
            }

            // Null only when no dimension was supplied and no other input had a value, and then
            // nothing is output.
            if (dimension != null)
            {
                // The index restarts at zero so it now walks the outputs array.
                i = 0;

                TrySetData(DA, outputs[i++].Param.Name, () => dimension);
                TrySetData(DA, outputs[i++].Param.Name, () => dimension.Arc);
                TrySetData(DA, outputs[i++].Param.Name, () => dimension.Offset);
                TrySetData(DA, outputs[i++].Param.Name, () => dimension.PlainText);
                TrySetData(DA, outputs[i++].Param.Name, () => dimension.Style);
                // The settings outputs come from the merged overrides. When no dimension was
                // supplied and no settings group replaced the null reference, they are built from
                // null.
                TrySetData(DA, outputs[i++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[i++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[i++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[i++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[i++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
            }
        }
    }
}
