/*
 * Builds a new Rhino ordinate dimension, or modifies or deconstructs an existing one, inside a
 * Grasshopper component. SolveInstance reads every input in the order of the `inputs` array and
 * folds the text, units and tolerance settings into one override set. It rebuilds the dimension
 * only when an input other than the dimension itself is given, filling each missing value from the
 * incoming dimension or from a default. It then writes each property to the outputs in the order
 * of the `outputs` array, so both arrays must stay in step with the read and write sequences.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Annotations;
using Grasshopper.Rhinoceros.Annotations.Params;
using Rhino;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Annotations {
	public sealed class Component_OrdinateDimension : Component_Annotation {
		
		/// <summary>
		/// Input order is significant: SolveInstance reads these by position with `i++`, so
		/// inserting or reordering an entry shifts which variable each value lands in. Every input
		/// is optional, which lets a single dimension pass straight through.
		/// </summary>
		private static readonly ZuiComponent.ParamDefinition[] inputs = new ZuiComponent.ParamDefinition[] {
			new ZuiComponent.ParamDefinition(new Param_OrdinateDimension { Name = "Ordinate Dimension", NickName = "O", Description = "The Rhino ordinate dimension", Optional = true }, ZuiComponent.ParamRelevance.Binding),
			new ZuiComponent.ParamDefinition(new Param_Plane { Name = "Plane", NickName = "P", Description = "The base plane from which the dimension is measured from.", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Integer { Name = "Direction", NickName = "D", Description = $"Measurement Direction: \r\n{OrdinateDimension.MeasuredDirection.Xaxis:D}) Base Plane X-axis\r\n{OrdinateDimension.MeasuredDirection.Yaxis:D}) Base Plane Y-axis\r\n", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Point { Name = "Feature Location", NickName = "Fl", Description = "The location of the dimensioned feature.", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Point { Name = "Dimension Location", NickName = "Dl", Description = "The location of the endpoint of the ordinate dimension leader", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Number { Name = "Offset 1", NickName = "K1", Description = "Offset distance to the first jog (ie. kink) in the leader", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Number { Name = "Offset 2", NickName = "K2", Description = "Offset distance to the second jog (ie. kink) in the leader", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_String { Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the measured distance to the base point will be used.", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style.", Optional = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationTextSettings { Name = "Text Settings", NickName = "Te", Description = "Text Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationUnitsSettings { Name = "Units Settings", NickName = "Un", Description = "Units Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationToleranceSettings { Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings", Optional = true }, ZuiComponent.ParamRelevance.Secondary),
		};
		
		/// <summary>
		/// Mirrors the inputs one for one, because SolveInstance writes these by position with
		/// `j++`. Plane, Feature Location and Dimension Location are hidden by default.
		/// </summary>
		private static readonly ZuiComponent.ParamDefinition[] outputs = new ZuiComponent.ParamDefinition[] {
			new ZuiComponent.ParamDefinition(new Param_OrdinateDimension { Name = "Ordinate Dimension", NickName = "O", Description = "The Rhino ordinate dimension" }, ZuiComponent.ParamRelevance.Binding),
			new ZuiComponent.ParamDefinition(new Param_Plane { Name = "Plane", NickName = "P", Description = "The base plane from which the dimension is measured from.", Hidden = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Integer { Name = "Direction", NickName = "D", Description = $"Measurement Direction: \r\n{OrdinateDimension.MeasuredDirection.Xaxis:D}) Base Plane X-axis\r\n{OrdinateDimension.MeasuredDirection.Yaxis:D}) Base Plane Y-axis\r\n" }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Point { Name = "Feature Location", NickName = "Fl", Description = "The location of the dimensioned feature.", Optional = true, Hidden = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Point { Name = "Dimension Location", NickName = "Dl", Description = "The location of the endpoint of the ordinate dimension leader", Hidden = true }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Number { Name = "Offset 1", NickName = "K1", Description = "Offset distance to the first jog (ie. kink) in the leader" }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_Number { Name = "Offset 2", NickName = "K2", Description = "Offset distance to the second jog (ie. kink) in the leader" }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_String { Name = "Text Override", NickName = "T", Description = "Dimension text. If left empty the measured distance to the base point will be used." }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_ModelAnnotationStyle { Name = "Style", NickName = "As", Description = "The annotation style." }, ZuiComponent.ParamRelevance.Primary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationTextSettings { Name = "Text Settings", NickName = "Te", Description = "Text Settings" }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationUnitsSettings { Name = "Units Settings", NickName = "Un", Description = "Units Settings" }, ZuiComponent.ParamRelevance.Secondary),
			new ZuiComponent.ParamDefinition(new Param_AnnotationToleranceSettings { Name = "Tolerance Settings", NickName = "To", Description = "Tolerance Settings" }, ZuiComponent.ParamRelevance.Secondary),
		};

		public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;

		public override Guid ComponentGuid => new Guid("{ffc6bd57-414f-49e6-999e-4c94ec8fa69f}");
		protected override Bitmap Icon => BitmapExtension.LoadSVG("OrdinateDimension");

		public Component_OrdinateDimension()
		: base("Ordinate Dimension", "DimOrdinate", "Ordinate Dimension", ModuleOptions.ComponentsCategory, "Annotations") {
		}

		protected override ZuiComponent.ParamDefinition[] Inputs => inputs;
		protected override ZuiComponent.ParamDefinition[] Outputs => outputs;

		/// <summary>
		/// If any TryGetData call returns false, the solve stops immediately and no output is set
		/// for this iteration.
		/// </summary>
		protected override void SolveInstance(IGH_DataAccess DA) {
			int i = 0;
			if(!TryGetData(DA, inputs[i++].Param.Name, out GH_OrdinateDimension? dimension)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out Plane? plane)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out OrdinateDimension.MeasuredDirection? measuredDirection)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out Point3d? featureLocation)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out Point3d? dimensionLocation)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out double? kinkOffset1)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out double? kinkOffset2)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out string? textOverride)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out ModelAnnotationStyle? style)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out AnnotationTextSettings? textSettings)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out AnnotationUnitsSettings? unitsSettings)) return;
			if(!TryGetData(DA, inputs[i++].Param.Name, out AnnotationToleranceSettings? tolSettings)) return;
			
			// Overrides start from the incoming dimension's own overrides, or null when no
			// dimension is given. Each settings input that is present then writes into that same
			// object through `ref`, in the order text, units, tolerance.
			var dimOverrides = dimension?.GetOverrides();
			textSettings?.GetDimensionStyle(ref dimOverrides);
			unitsSettings?.GetDimensionStyle(ref dimOverrides);
			tolSettings?.GetDimensionStyle(ref dimOverrides);
			
			// When only the dimension input (or nothing) is supplied, this block is skipped. The
			// incoming dimension then passes through unchanged, or, when it is null, no outputs
			// are set.
			if (AnyHasValue(plane, measuredDirection, featureLocation, dimensionLocation, kinkOffset1, kinkOffset2, textOverride, style, textSettings, unitsSettings, tolSettings)) {
				
				OrdinateDimension? nDimension = null;
				
				// The plane falls back to the incoming dimension's plane and then to World XY. The
				// direction falls back the same way to the X axis.
				plane ??= dimension?.Value?.Plane ?? Plane.WorldXY;
				
				measuredDirection ??= dimension?.Value?.Direction ?? OrdinateDimension.MeasuredDirection.Xaxis;

				// DefPoint and LeaderPoint are 2D coordinates in the incoming dimension's own
				// plane, so PointAt turns them into world points. This uses that dimension's plane
				// even when a new Plane input was given.
				featureLocation ??= dimension?.Value?.Plane.PointAt(dimension.Value.DefPoint.X, dimension.Value.DefPoint.Y);

				dimensionLocation ??= dimension?.Value?.Plane.PointAt(dimension.Value.LeaderPoint.X, dimension.Value.LeaderPoint.Y);

				// Only the feature location is known, so the leader end is placed on the measured
				// axis of the plane. Example with Xaxis: a feature at plane parameters (5, 3) has
				// v zeroed, which gives a dimension location at plane point (5, 0).
				if (featureLocation.HasValue && !dimensionLocation.HasValue) {
					if (plane.Value.ClosestParameter(featureLocation.Value, out double u, out double v)) {
						switch (measuredDirection.Value) {
							case OrdinateDimension.MeasuredDirection.Xaxis:
								v = 0;
								break;
							case OrdinateDimension.MeasuredDirection.Yaxis:
								u = 0;
								break;
						}
						dimensionLocation = plane.Value.PointAt(u, v);
					}
					else {
						// Fallback when the point cannot be related to the plane: use the feature
						// location itself as the leader end.
						dimensionLocation = featureLocation;
					}
				}
				else if(!featureLocation.HasValue && dimensionLocation.HasValue) {
					if (plane.Value.ClosestParameter(dimensionLocation.Value, out double u, out double v)) {
						switch (measuredDirection.Value) {
							case OrdinateDimension.MeasuredDirection.Xaxis:
								v = 0;
								break;
							case OrdinateDimension.MeasuredDirection.Yaxis:
								u = 0;
								break;
						}
						featureLocation = plane.Value.PointAt(u, v);
					}
					else {
						featureLocation = dimensionLocation;
					}
				}
				else if(!featureLocation.HasValue && !dimensionLocation.HasValue) {
					dimensionLocation = plane.Value.Origin;
					featureLocation = dimensionLocation;
				}
				// Kink offsets fall back to the incoming dimension's values and then to zero.
				kinkOffset1 ??= dimension?.Value?.KinkOffset1 ?? 0;
				kinkOffset2 ??= dimension?.Value?.KinkOffset2 ?? 0;

				// The base point of the ordinate measurement is always the plane origin, so moving
				// the plane moves the zero of the measurement.
				nDimension = new OrdinateDimension(plane.Value, measuredDirection.Value, plane.Value.Origin, featureLocation.Value, dimensionLocation.Value, kinkOffset1.Value, kinkOffset2.Value);
				// A Style input takes precedence over the incoming dimension's style. Both may be
				// null, in which case the dimension has no model style.
				dimension = new GH_OrdinateDimension(nDimension, style ?? dimension?.Style);

				// The parent dimension style is set only when a style exists, so that later
				// overrides are layered on top of it.
				if(dimension.Style is not null) {
					dimension.Value.ParentDimensionStyle = dimension.Style.ToDimensionStyle();
				}

				// The overrides gathered earlier are reapplied here because the freshly
				// constructed dimension carries none of the old ones.
				dimension.SetOverrides(dimOverrides);
				// A null text override keeps the dimension's default text. An empty string is not
				// null, so it is applied.
				if (textOverride is not null) dimension.PlainText = textOverride;
				// Text and overrides may have changed the content, so wrapped text is wrapped
				// again to match.
				if(dimension?.Value?.TextIsWrapped == true) dimension.Value.WrapText();
			}

			// Each output is filled through a deferred lambda, in the same order as the `outputs`
			// array.
			if (dimension is not null) {
				int j = 0;
				TrySetData(DA, outputs[j++].Param.Name, () => dimension);
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.Value.Plane);
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.Value.Direction);
				// Converts the stored 2D definition point back into a world point, undoing the
				// step used when filling the inputs.
				TrySetData(DA, outputs[j++].Param.Name, () => {
					var pl = dimension.Value.Plane;
					return pl.PointAt(dimension.Value.DefPoint.X, dimension.Value.DefPoint.Y);
				});
				// Same conversion for the leader end point.
				TrySetData(DA, outputs[j++].Param.Name, () => {
					var pl = dimension.Value.Plane;
					return pl.PointAt(dimension.Value.LeaderPoint.X, dimension.Value.LeaderPoint.Y);
				});
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.Value.KinkOffset1);
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.Value.KinkOffset2);
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.PlainText);
				TrySetData(DA, outputs[j++].Param.Name, () => dimension.Style);
				// The settings outputs are derived from the merged overrides rather than read back
				// from the dimension, so they reflect the inputs combined with any inherited
				// overrides.
				TrySetData(DA, outputs[j++].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
				TrySetData(DA, outputs[j++].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
				TrySetData(DA, outputs[j++].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));
			}
		}
	}
}
