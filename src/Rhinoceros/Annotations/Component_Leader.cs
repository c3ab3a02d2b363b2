/*
 * Grasshopper component that creates or edits a Rhino leader annotation and then outputs the
 * leader with its plane, curve, text, style and settings. SolveInstance reads eight optional
 * inputs in a fixed order and folds the text, arrow and leader settings into a single overrides
 * object. If any input other than the leader has a value, it builds a new leader on a plane and a
 * set of points taken from the curve by TryGetPoints. If none does, the incoming leader is passed
 * through unchanged.
 */
using System;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations
{
    public sealed class Component_Leader : Component_Annotation
    {
        /// <summary>
        /// The order of these definitions matters: SolveInstance reads them by a running index, so
        /// any reorder must be matched in the TryGetData sequence.
        /// </summary>
        static readonly ZuiComponent.ParamDefinition[] inputs = new ZuiComponent.ParamDefinition[]
        {
            new ZuiComponent.ParamDefinition(new Param_Leader() { Name = "Leader", NickName = "L", Description = "The Rhino leader", Optional = true }, ZuiComponent.ParamRelevance.Binding),
            new ZuiComponent.ParamDefinition(new Param_Plane() { Name = nameof(Plane), NickName = "P", Description = "Plane that this annotation lies on.", Optional = true, Hidden = true }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_Curve() { Name = "Curve", NickName = "C", Description = "The curve used to convert into a leader", Optional = true}, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_String() { Name = "Text", NickName = "T", Description = "The text used for the leader", Optional = true}, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_ModelAnnotationStyle() { Name = "Style", NickName = "As", Description = "The annotation style.", Optional = true }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationTextSettings() { Name = "Text Settings", NickName = "Te", Description = "Text Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationArrowSettings() { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationLeaderSettings() { Name = "Leader Settings", NickName = "Le", Description = "Leader Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
        };

        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

        /// <summary>
        /// Kept in the same order as the inputs so the output section, which also uses a running
        /// index, lines up with each value.
        /// </summary>
        static readonly ZuiComponent.ParamDefinition[] outputs = new ZuiComponent.ParamDefinition[]
        {
            new ZuiComponent.ParamDefinition(new Param_Leader() { Name = "Leader", NickName = "L", Description = "The Rhino leader" }, ZuiComponent.ParamRelevance.Binding),
            new ZuiComponent.ParamDefinition(new Param_Plane() { Name = nameof(Plane), NickName = "P", Description = "Plane that this annotation lies on.", Hidden = true }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_Curve() { Name = nameof(Curve), NickName = "C", Description = "The curve used to convert into a leader", Hidden = true }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_String() { Name = "Text", NickName = "T", Description = "The text used for the leader" }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_ModelAnnotationStyle() { Name = "Style", NickName = "As", Description = "The annotation style." }, ZuiComponent.ParamRelevance.Primary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationTextSettings() { Name = "Text Settings", NickName = "Te", Description = "Text Settings" }, ZuiComponent.ParamRelevance.Secondary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationArrowSettings() { Name = "Arrow Settings", NickName = "Ar", Description = "Arrow Settings" }, ZuiComponent.ParamRelevance.Secondary),
            new ZuiComponent.ParamDefinition(new Param_AnnotationLeaderSettings() { Name = "Leader Settings", NickName = "Le", Description = "Leader Settings" }, ZuiComponent.ParamRelevance.Secondary),
        };

        public Component_Leader() : base("Leader", "Leader", "Leader", ModuleOptions.ComponentsCategory, "Annotations") { }

        protected override ZuiComponent.ParamDefinition[] Inputs => inputs;
        protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Turns a curve into leader control points and the style to draw them with. Polylines give
        /// their vertices. Short non-polyline curves give just their two end points. Other curves
        /// give degree-3 control points. Any failure, including a null curve or fewer than two
        /// points, returns None with null points.
        /// </summary>
        Rhino.DocObjects.DimensionStyle.LeaderCurveStyle TryGetPoints(Curve curve, out Point3d[] points)
        {
            // For a null curve the null-conditional yields null, the pattern fails, and control
            // falls to the None return.
            if(curve?.IsPolyline() is bool isPolyline)
            {
                if(isPolyline)
                {
                    // A polyline that converts to fewer than two points drops out of this branch
                    // and ends at the None return, which clears the points.
                    points = curve.ToPolyline(DocumentTolerance(), DocumentAngleTolerance(), 0.1, 0.0)?.ToArray();
                    if(points?.Length > 1)
                        return DimensionStyle.LeaderCurveStyle.Polyline;
                }
                else
                {
                    if(curve.IsShort())
                    {
                        points = new Point3d[] { curve.PointAtStart, curve.PointAtEnd };
                        return DimensionStyle.LeaderCurveStyle.Polyline;
                    }
                    // A degree-3 rational NURBS form is used directly. Otherwise the curve is
                    // refit to degree 3 within document tolerances. Point3d is a struct, so the
                    // arrays keep their values after the NURBS curve is disposed.
                    using (var nurbsCurve = curve.ToNurbsCurve())
                        if(nurbsCurve.Degree == 3 && nurbsCurve.IsRational)
                            points = nurbsCurve.Points.Select((pt) => pt.Location).ToArray();
                        else if(curve.Fit(3, DocumentTolerance(), DocumentAngleTolerance()) is NurbsCurve fittedCurve)
                            points = fittedCurve.Points.Select((pt) => pt.Location).ToArray();
                        else
                            points = null;
                    if(points?.Length > 1)
                        return DimensionStyle.LeaderCurveStyle.StraightAndSpline;
                }
            }
            points = null;
            return DimensionStyle.LeaderCurveStyle.None;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Each call advances the index, so the eight reads follow the inputs array in order.
            // Any read that returns false ends the solve with no output.
            int input = 0;
            if (!TryGetData(DA, inputs[input++].Param.Name, out GH_Leader leader))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out Plane? plane))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out Curve curve))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out string text))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out ModelAnnotationStyle style))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out AnnotationTextSettings textSettings))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out AnnotationArrowSettings arrowSettings))
                return;
            if (!TryGetData(DA, inputs[input++].Param.Name, out AnnotationLeaderSettings leaderSettings))
                return;

            // update main leader input
            var dimOverrides = leader?.GetOverrides();
            // The three settings objects write into the same overrides in turn, so leader settings
            // are applied after arrow and text settings.
            textSettings?.GetDimensionStyle(ref dimOverrides);
            arrowSettings?.GetDimensionStyle(ref dimOverrides);
            leaderSettings?.GetDimensionStyle(ref dimOverrides);
            // When nothing but the leader input has a value, the leader is sent to the outputs as
            // it came in.
            if (!AnyHasValue(curve, text, plane, style, textSettings ,arrowSettings, leaderSettings))
            {
                // no updates
            }
            else
            {
                var newPlane = Plane.WorldXY;
                Point3d[] points = null;
                var lineType = DimensionStyle.LeaderCurveStyle.None;
                // With neither a leader nor a plane, the plane is fitted to the curve's points. If
                // the curve gives no points, the plane stays World XY.
                if (leader?.Value == null && plane == null)
                {
                    lineType = TryGetPoints(curve, out points);
                    if (lineType != DimensionStyle.LeaderCurveStyle.None)
                    {
                        // TryGetPoints returned a style other than None, so there are at least two
                        // points to index below. The X axis is aimed along the projected last
                        // segment. Example: points (0,0,0), (5,0,0), (5,5,0) with a fitted Z of
                        // (0,0,1) give xDir (0,5,0) and a Y axis of (5,0,0).
                        Plane.FitPlaneToPoints(points, out newPlane);
                        var pt0 = newPlane.ClosestPoint(points[points.Length - 1]);
                        var pt1 = newPlane.ClosestPoint(points[points.Length - 2]);
                        var xDir = pt0 - pt1;
                        newPlane = new Plane(newPlane.Origin, xDir, Vector3d.CrossProduct(xDir, newPlane.ZAxis));
                    }
                }
                else
                {
                    // The plane input is applied after the leader's own plane, so it wins when
                    // both are given.
                    if (leader?.Value != null)
                        newPlane = leader.Value.Plane;
                    if (plane.HasValue)
                        newPlane = plane.Value;

                    if (curve != null)
                    {
                        // The curve is flattened onto the chosen plane before its points are
                        // taken. If the projection returns null, the unprojected curve is used.
                        curve = Curve.ProjectToPlane(curve, newPlane) ?? curve;
                        lineType = TryGetPoints(curve, out points);
                    }
                }
                // Edits go to a shallow duplicate of the input leader, or to a new Leader when
                // none was given.
                var newLeader = leader?.Value?.DuplicateShallow() as Leader ?? new Leader();
                newLeader.Plane = newPlane;
                if (points != null && lineType != DimensionStyle.LeaderCurveStyle.None)
                {
                    // The plane keeps the axes worked out above, but its origin moves to the first
                    // leader point.
                    newLeader.Plane = new Plane(points[0], newLeader.Plane.XAxis, newLeader.Plane.YAxis);
                    newLeader.Points3D = points;
                    newLeader.LeaderCurveStyle = lineType;
                }
                else
                    newLeader.Points3D = newLeader.Points3D; // to update closest points
                // A style input takes priority over the leader's existing style. If both are null,
                // the leader has no style and keeps its current parent dimension style.
                leader = new GH_Leader(newLeader, style ?? leader?.Style);
                if(leader.Style != null)
                    leader.Value.ParentDimensionStyle = leader.Style.ToDimensionStyle();
                // The overrides are set after the parent dimension style, so the settings inputs
                // apply on top of the chosen style.
                leader.SetOverrides(dimOverrides); // apply "modifier" values
                if(text != null)
                    leader.PlainText = text;
                // Wrapped text is rewrapped here so that new text or settings are laid out again.
                if(leader?.Value?.TextIsWrapped == true)
                    leader.Value.WrapText();
                // A curve style outside the enum, for example one carried over from the input
                // leader, gives a warning and ends the solve with no output.
                if(!Enum.IsDefined(typeof(DimensionStyle.LeaderCurveStyle), leader.Value.LeaderCurveStyle))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{(int)leader.Value.LeaderCurveStyle}' is not a valid leader curve type value");
                    return;
                }
            }

            // output
            if (leader != null)
            {
                // Outputs are written in the same order as the outputs array. The three settings
                // outputs come from the merged overrides rather than from the leader.
                int output = 0;
                TrySetData(DA, outputs[output++].Param.Name, () => leader);
                TrySetData(DA, outputs[output++].Param.Name, () => leader.Value.Plane);
                TrySetData(DA, outputs[output++].Param.Name, () => leader.Value.Curve);
                TrySetData(DA, outputs[output++].Param.Name, () => leader.PlainText);
                TrySetData(DA, outputs[output++].Param.Name, () => leader.Style);
                TrySetData(DA, outputs[output++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[output++].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
                TrySetData(DA, outputs[output++].Param.Name, () => AnnotationLeaderSettings.Attributes.From(dimOverrides));
            }
        }

        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("LeaderAttribute");
        /// <summary>
        /// Grasshopper uses this identifier to find the component in saved definitions, so it must
        /// not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{c9b4ad52-1e01-4317-bbde-3ababcc31bea}");
    }
}
