/*
 * Builds or edits a Rhino centermark annotation and outputs its plane, center point, radius, style
 * and dimension settings. SolveInstance reads the inputs in their declared order. When any editing
 * input has a value, it derives a new centermark from the curve: from the local curvature at a
 * parameter, or otherwise from an arc, an ellipse or a closed planar curve's centroid. Dimension
 * overrides taken from the incoming centermark are merged with new settings and reapplied to the
 * result. While the component is selected, DrawViewportWires draws a dashed circle for each output
 * centermark that has a valid radius.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using IOComponents.Properties;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;
using System.Linq;

namespace IOComponents.Rhinoceros.Annotations
{
    public sealed class Component_Centermark : Component_Annotation
    {
        /// <summary>
        /// SolveInstance reads these by position through an incrementing index, and the Curve entry
        /// is also looked up by index 2, so the order here must stay in step with the reads.
        /// </summary>
        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_Centermark  { Name = "Centermark", NickName = "C", Description = "The Rhino centermark", Optional = true }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Plane { Name = "Plane", NickName = "P", Description = "Plane that this annotation lies on.", Optional = true, Hidden = true}, ParamRelevance.Primary),
            new ParamDefinition(new Param_Curve { Name = "Curve", NickName = "Cv", Description = "The planar curve to assign the centermark.", Optional = true, Reparameterize = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Parameter", NickName = "t", Description = "Parameter on the curve domain to mark the center from", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style.", Optional = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_AnnotationDimensionSettings { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings", Optional = true }, ParamRelevance.Secondary)
        };
        /// <summary>
        /// Outputs are written in this order by position, both in the normal path and in the
        /// infinite-radius path.
        /// </summary>
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_Centermark { Name = "Centermark",  NickName = "C", Description = "The Rhino centermark" }, ParamRelevance.Binding),
            new ParamDefinition(new Param_Plane { Name = "Plane", NickName = "P", Description = "Plane that this annotation lies on.", Hidden = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Point() { Name = "Center Point", NickName = "Cp", Description = "The location of the centermark", Hidden = true }, ParamRelevance.Primary),
            new ParamDefinition(new Param_Number { Name = "Radius", NickName = "R", Description = "The radius of the curve at the parameter" }, ParamRelevance.Primary),
            new ParamDefinition(new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style." }, ParamRelevance.Primary),
            new ParamDefinition(new Param_AnnotationDimensionSettings { Name = "Dimension Settings", NickName = "Di", Description = "Dimension Settings" }, ParamRelevance.Secondary)
        };
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;
        public override Guid ComponentGuid => new Guid("{413327a1-b01a-4de2-a9f1-71cfdce98e47}");
        protected override Bitmap Icon => BitmapExtension.LoadSVG("Centermark");
        
        public Component_Centermark() : base("Centermark", "Centermark", "Centermark", ModuleOptions.ComponentsCategory, "Annotations") {}

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int index = 0;
            if (!TryGetData(DA, inputs[index++].Param.Name, out GH_Centermark centermark)) return;
            if (!TryGetData(DA, inputs[index++].Param.Name, out Plane? setPlane)) return;
            if (!TryGetData(DA, inputs[index++].Param.Name, out Curve crv)) return;
            if (!TryGetData(DA, inputs[index++].Param.Name, out double? t)) return;
            if (!TryGetData(DA, inputs[index++].Param.Name, out ModelAnnotationStyle style)) return;
            if (!TryGetData(DA, inputs[index++].Param.Name, out AnnotationDimensionSettings setDimSettings)) return;

            // Overrides are captured from the incoming centermark before it is replaced, so they
            // carry over; the dimension settings input is then layered onto them through the ref
            // argument.
            var dimOverrides = centermark?.GetOverrides();
            setDimSettings?.GetDimensionStyle(ref dimOverrides);

            // When none of these inputs has a value, the incoming centermark passes through
            // unchanged to the outputs.
            if (AnyHasValue(setPlane, crv, t, style, setDimSettings))
            {
                var cm = centermark?.Value.DuplicateShallow() as Centermark ?? new Centermark();

                // Plane priority is the Plane input, then the incoming centermark's plane, then
                // world XY.
                Plane plane = Plane.WorldXY;
                if (centermark?.Value is not null) plane = centermark.Value.Plane;
                if (setPlane.HasValue) plane = setPlane.Value;
                cm.Plane = plane;

                if (crv == null)
                {
                    // With a parameter but no curve, a circle on the plane is used as the curve.
                    // Its radius is the incoming centermark's radius when that is a valid number
                    // and 1.0 otherwise; a radius below zero tolerance, such as 0, also becomes
                    // 1.0.
                    if (t.HasValue)
                    {
                        double r = RhinoMath.IsValidDouble(centermark?.Value.Radius ?? double.NaN) ? centermark.Value.Radius : 1.0;
                        crv = new ArcCurve(new Circle(plane, r < RhinoMath.ZeroTolerance ? 1.0 : r));
                        // The domain becomes 0 to 1 when the Curve input is absent from the
                        // component or reparameterizes, so t is read as a normalized position,
                        // just as it would be for a supplied curve.
                        var i = Params.IndexOfInputParam(inputs[2].Param.Name);
                        if (i < 0 || (Params.Input[i] is Param_Curve param_Curve && param_Curve.Reparameterize.GetValueOrDefault(false)))
                            crv.Domain = new Interval(0.0, 1.0);
                        // Clearing the input plane lets the centermark plane come from the
                        // curvature circle below.
                        setPlane = null;
                    }
                }
                else if (crv.IsShort(RhinoMath.SqrtEpsilon) || !crv.IsValid)
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Curve is too short or invalid.");
                    return;
                }

                if (t.HasValue)
                {
                    // If projection onto the plane fails and returns null, the unprojected curve
                    // is used.
                    crv = Curve.ProjectToPlane(crv, plane) ?? crv;

                    Point3d point = crv.PointAt(t.Value);
                    Vector3d tangent = crv.TangentAt(t.Value);
                    Vector3d curvature = crv.CurvatureAt(t.Value);
                    double num = curvature.Length;
                    // A curvature length near zero means the curve is straight at t. The outputs
                    // are then cleared, and Radius reports positive infinity.
                    if (num < RhinoMath.SqrtEpsilon)
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Radius is infinite at: {t.Value}");

                        int outIndex = 0;
                        TrySetData<GH_Centermark>(DA, outputs[outIndex++].Param.Name, () => null);
                        TrySetData<Plane?>(DA, outputs[outIndex++].Param.Name, () => null);
                        TrySetData<Point3d?>(DA, outputs[outIndex++].Param.Name, () => null);
                        TrySetData(DA, outputs[outIndex++].Param.Name, () => double.PositiveInfinity);
                        TrySetData<AnnotationDimensionSettings>(DA, outputs[outIndex++].Param.Name, () => null);
                        return;
                    }

                    // The curvature vector has length 1/radius, so dividing by its squared length
                    // gives a vector of length radius that points toward the center. For example,
                    // a length of 0.5 gives radius 2, so point + normal * 2 lies 4 units away,
                    // diametrically opposite. The circle through the point with that tangent
                    // therefore has radius 2.
                    Vector3d normal = curvature / (num * num);
                    Circle curvatureCircle = new Circle(point, tangent, point + normal * 2.0);
                    cm = new Centermark(setPlane ?? curvatureCircle.Plane, crv, t.Value);
                }
                else if (crv is not null)
                {
                    // Without a parameter, an arc supplies both center and radius. An ellipse
                    // supplies only its center, and its radius is left as NaN.
                    if (crv.TryGetArc(out Arc arc)) cm = new Centermark(setPlane ?? arc.Plane, arc.Center, arc.Radius);
                    else if (crv.TryGetEllipse(out Ellipse ellipse)) cm = new Centermark(setPlane ?? ellipse.Plane, ellipse.Center, double.NaN);
                    else if (crv.IsClosed && crv.TryGetPlane(out Plane curvePlane))
                    {
                        // For a closed planar curve, the center is the area centroid. The plane
                        // keeps the curve plane's X axis and takes Y as the working plane's Z
                        // crossed with X, so its normal follows the working plane.
                        using (var amp = Rhino.Geometry.AreaMassProperties.Compute(crv))
                        {
                            curvePlane = new Plane(amp.Centroid, curvePlane.XAxis, Vector3d.CrossProduct(plane.ZAxis, curvePlane.XAxis));
                            cm = new Centermark(setPlane ?? curvePlane, curvePlane.Origin, double.NaN);
                        }
                    }
                    else
                    {
                        // An open curve that is neither an arc nor an ellipse stops here when no
                        // parameter is given.
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Failed to found a curve center if no Parameter is provided.");
                        return;
                    }
                }

                // The Style input wins over the incoming style. The style's dimension style
                // becomes the parent before the overrides are reapplied, so the overrides sit on
                // top of it.
                centermark = new GH_Centermark(cm, style ?? centermark?.Style);
                if (centermark.Style != null) centermark.Value.ParentDimensionStyle = centermark.Style.ToDimensionStyle();
                centermark.SetOverrides(dimOverrides);

                // Only the centermark style and size that the settings actually provide replace
                // the current values.
                if (setDimSettings != null)
                {
                    centermark.Value.CentermarkStyle = setDimSettings.CentermarkStyle ?? centermark.Value.CentermarkStyle;
                    centermark.Value.CentermarkSize = setDimSettings.CentermarkSize ?? centermark.Value.CentermarkSize;
                }
            }

            // Outputs are written only when a centermark exists. A NaN radius, as from the ellipse
            // and centroid cases, is reported as null.
            if (centermark?.Value is not null)
            {
                int outIndex = 0;
                TrySetData(DA, outputs[outIndex++].Param.Name, () => centermark);
                TrySetData(DA, outputs[outIndex++].Param.Name, () => centermark.Value.Plane);
                TrySetData(DA, outputs[outIndex++].Param.Name, () => centermark.Value.Plane.Origin);
                TrySetData(DA, outputs[outIndex++].Param.Name, () => !double.IsNaN(centermark.Value.Radius) ? centermark.Value.Radius : (double?)null);
                TrySetData(DA, outputs[outIndex++].Param.Name, () => centermark.Style);
                TrySetData(DA, outputs[outIndex++].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
            }
        }

        public override void DrawViewportWires(IGH_PreviewArgs args)
        {
            base.DrawViewportWires(args);

            // The preview appears only while the component is selected, and centermarks with an
            // invalid radius are skipped.
            if (Attributes.Selected)
            {
                foreach (var centermark in Params.Output[0].VolatileData.AllData(true).OfType<GH_Centermark>())
                {
                    var cm = centermark.Value;
                    if (cm is not null && RhinoMath.IsValidDouble(cm.Radius))
                        using (var cs = new Rhino.Geometry.ArcCurve(new Rhino.Geometry.Circle(cm.Plane, cm.Radius)))
                        {
                            // The pen uses the locked-object color, and its thickness is the
                            // default curve thickness scaled by display DPI.
                            var pen = new DisplayPen
                            {
                                Color = Rhino.ApplicationSettings.AppearanceSettings.LockedObjectColor,
                                Thickness = args.DefaultCurveThickness * args.Display.DpiScale,
                                PatternBySegment = false,
                                PatternLengthInWorldUnits = false
                            };
                            // The dash pattern alternates 15 on and 15 off. These lengths are not
                            // in world units, because PatternLengthInWorldUnits is false.
                            pen.SetPattern(new float[] { 15, 15 });
                            args.Display.DrawCurve(cs, pen);
                        }
                }
            }
        }
    }
}
