/*
 * Defines a Grasshopper component that reads an annotation along with an optional style, model
 * scale and six grouped settings overrides, and outputs the resulting annotation with its style,
 * scale and current overrides. SolveInstance first narrows the first input to a GH_AnnotationBase,
 * then reads the eight optional inputs. If any of them carries a value, it works on a duplicate:
 * the style becomes the parent, and each settings group is folded into one DimensionStyle of
 * overrides. The outputs are filled from that duplicate (or the untouched original) and from the
 * same override style, which is disposed at the end.
 */
namespace IOComponents.Rhinoceros.Annotations
{
    using System;
    using System.Drawing;

    using Grasshopper.Kernel;
    using Grasshopper.Kernel.Types;

    using Grasshopper.Rhinoceros.Annotations;
    using Grasshopper.Rhinoceros.Annotations.Params;

    using Rhino.DocObjects;

    /// <summary>
    /// This is a get-and-set component: an input left empty leaves that aspect unchanged, and each
    /// output reports the value after any changes are applied.
    /// </summary>
    public class Component_AnnotationAttributes : ZuiComponent
    {
        /// <summary>
        /// SolveInstance reads these definitions with a running index, so entry k is fetched by the
        /// k-th TryGetData call. Reordering entries here without reordering those calls would pair
        /// a parameter name with the wrong data type.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {

            new ParamDefinition(
                new global::Grasshopper.Kernel.Parameters.Param_Geometry()
                {
                    // Only this input is required. It is declared as plain geometry and narrowed
                    // to an annotation inside SolveInstance.
                    Name = "Annotation",
                    NickName = "A",
                    Description = "The annotation"
                },
                ParamRelevance.Binding),

            new ParamDefinition(
                new Param_ModelAnnotationStyle()
                {
                    Name = "Style",
                    NickName = "As",
                    Description = "The annotation style.",
                    Optional = true
                },
                ParamRelevance.Binding),

            new ParamDefinition(
                new global::Grasshopper.Kernel.Parameters.Param_Number()
                {
                    // A value here becomes the DimensionScale override on the output copy of the
                    // annotation.
                    Name = "Model Scale",
                    NickName = "Ms",
                    Description = "Model space scale",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationTextSettings()
                {
                    Name = "Text Settings",
                    NickName = "Te",
                    Description = "Text settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationDimensionSettings()
                {
                    Name = "Dimension Settings",
                    NickName = "Di",
                    Description = "Dimension settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationArrowSettings()
                {
                    Name = "Arrow Settings",
                    NickName = "Ar",
                    Description = "Arrow settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationUnitsSettings()
                {
                    Name = "Units Settings",
                    NickName = "Un",
                    Description = "Units settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationLeaderSettings()
                {
                    Name = "Leader Settings",
                    NickName = "Le",
                    Description = "Leader settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationToleranceSettings()
                {
                    Name = "Tolerance Settings",
                    NickName = "To",
                    Description = "Tolerance settings overrides applied to the annotation",
                    Optional = true
                },
                ParamRelevance.Primary)
        };


        /// <summary>
        /// The outputs mirror the inputs one for one. SolveInstance addresses them by fixed index 0
        /// to 8, so this order must match the TrySetData calls.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(
                new global::Grasshopper.Kernel.Parameters.Param_Geometry()
                {
                    Name = "Annotation",
                    NickName = "A",
                    Description = "The annotation"
                },
                ParamRelevance.Binding),

            new ParamDefinition(
                new Param_ModelAnnotationStyle()
                {
                    Name = "Style",
                    NickName = "As",
                    Description = "The annotation style."
                },
                ParamRelevance.Binding),

            new ParamDefinition(
                new global::Grasshopper.Kernel.Parameters.Param_Number()
                {
                    // Receives the scale only when DimensionScale is flagged as overridden on the
                    // resulting annotation; otherwise it receives null.
                    Name = "Model Scale",
                    NickName = "Ms",
                    Description = "Model space scale"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationTextSettings()
                {
                    Name = "Text Settings",
                    NickName = "Te",
                    Description = "Text settings overrides applied to the annotation"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationDimensionSettings()
                {
                    Name = "Dimension Settings",
                    NickName = "Di",
                    Description = "Dimension settings overrides applied to the annotation"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationArrowSettings()
                {
                    Name = "Arrow Settings",
                    NickName = "Ar",
                    Description = "Arrow settings overrides applied to the annotation"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationUnitsSettings()
                {
                    Name = "Units Settings",
                    NickName = "Un",
                    Description = "Units settings overrides applied to the annotation"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationLeaderSettings()
                {
                    Name = "Leader Settings",
                    NickName = "Le",
                    Description = "Leader settings overrides applied to the annotation"
                },
                ParamRelevance.Primary),

            new ParamDefinition(
                new Param_AnnotationToleranceSettings()
                {
                    Name = "Tolerance Settings",
                    NickName = "To",
                    Description = "Tolerance settings overrides applied to the annotation"
                },
                ParamRelevance.Primary)
        };


        public override GH_Exposure Exposure => GH_Exposure.secondary | GH_Exposure.obscure;
        /// <summary>
        /// Grasshopper identifies the component by this GUID in saved definitions, so the value
        /// must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{55fb8124-766b-4d36-935a-ebb182d867dc}");

        protected override Bitmap Icon => BitmapExtension.LoadSVG("AssignDimensionStyle");

        public Component_AnnotationAttributes()
          : base("Annotation Style Overrides", "A-Style",
              "Get-Set annotation style and overridden attributes",
              ModuleOptions.ComponentsCategory, "Annotations")
        { }


        protected override ParamDefinition[] Inputs => inputs;

        protected override ParamDefinition[] Outputs => outputs;


        /// <summary>
        /// Runs once per data match in four steps: coerce the annotation, gather the optional
        /// overrides, build or reuse the annotation, then publish the nine outputs.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // Running index into inputs. Each TryGetData call below advances it by one, so the
            // calls must follow the array order exactly.
            var i = 0;

            // If no annotation is obtained, the method returns before any output is set.
            if (!TryGetData(DA, inputs[i++].Param.Name, out IGH_GeometricGoo item0))
                return;

            // Three routes are tried in turn: a direct type test, the goo's own CastTo, and
            // finally unwrapping the script value and rewrapping a Rhino AnnotationBase through
            // GH_Convert.ToGeometricGoo.
            if (!(item0 is GH_AnnotationBase annotation))
            {
                if (!item0.CastTo<GH_AnnotationBase>(out annotation))
                {
                    var item = item0.ScriptVariable();

                    if (
                        item is Rhino.Geometry.AnnotationBase ab &&
                        GH_Convert.ToGeometricGoo(ab) is GH_AnnotationBase variant
                    )
                        annotation = variant;
                    else
                    {
                        // Any input that none of the three routes can turn into an annotation ends
                        // the solve with an error naming the incoming type.
                        AddRuntimeMessage(
                            GH_RuntimeMessageLevel.Error,
                            "Data conversion failed from " + item0.TypeName + " to Annotation.");
                        return;
                    }
                }
            }

            // Set when at least one optional input yields a value. The compound |= evaluates its
            // right side every time, so all eight inputs are read even after an earlier one has
            // been found.
            var overridden = false;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out ModelAnnotationStyle style) && style != null;
            // The scale is read as a nullable double, so a missing value stays null. A supplied 0
            // has HasValue true and still counts as an override.
            overridden |= TryGetData<double>(DA, inputs[i++].Param.Name, out double? scale) && scale.HasValue;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationTextSettings text) && text != null;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationDimensionSettings dim) && dim != null;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationArrowSettings arrows) && arrows != null;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationUnitsSettings units) && units != null;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationLeaderSettings leaders) && leaders != null;
            overridden |= TryGetData(DA, inputs[i++].Param.Name, out AnnotationToleranceSettings tolerances) && tolerances != null;

            // The input annotation is copied only when something changes, so the upstream instance
            // is not modified here. With no overrides, the original object flows straight to the
            // outputs.
            var new_annotation = overridden ? annotation.DuplicateAnnotation() : annotation;
            // The overrides come from the source annotation and are null when it has none. This
            // same object then collects the new values and feeds the six settings outputs.
            var dimOverrides = annotation.GetOverrides();

            if (overridden)
            {
                // The modified copy is given an empty reference id so it no longer carries the
                // source object's id.
                new_annotation.ReferenceID = Guid.Empty;

                if (style != null)
                {
                    // The style is set both as the parent dimension style of the Rhino geometry
                    // and on the goo, which is what the Style output reads.
                    new_annotation.Value.ParentDimensionStyle = style.ToDimensionStyle(null);
                    new_annotation.Style = style;
                }

                if (scale.HasValue)
                {
                    // A scale on its own still needs an override container, so one is created when
                    // the source had none. For example, Ms = 2 on an annotation without overrides
                    // yields a new DimensionStyle whose DimensionScale is 2.
                    if (dimOverrides is null)
                        dimOverrides = new DimensionStyle();

                    dimOverrides.DimensionScale = scale.Value;
                }

                // Null groups are skipped by the null-conditional call. The rest are applied in
                // this order, each receiving dimOverrides by reference, so the callee can assign a
                // new instance that the next group then sees.
                text?.GetDimensionStyle(ref dimOverrides);
                dim?.GetDimensionStyle(ref dimOverrides);
                arrows?.GetDimensionStyle(ref dimOverrides);
                units?.GetDimensionStyle(ref dimOverrides);
                leaders?.GetDimensionStyle(ref dimOverrides);
                tolerances?.GetDimensionStyle(ref dimOverrides);

                // The collected overrides are applied to the copy only. dimOverrides is still null
                // here when only a style was supplied and the source had no overrides.
                new_annotation.SetOverrides(dimOverrides);
            }

            TrySetData(DA, outputs[0].Param.Name, () => new_annotation);
            TrySetData(DA, outputs[1].Param.Name, () => new_annotation.Style);
            // The scale output reads the resulting geometry rather than dimOverrides, and returns
            // null unless DimensionScale is flagged as overridden.
            TrySetData(DA, outputs[2].Param.Name, () =>
                new_annotation.Value.IsPropertyOverridden(DimensionStyle.Field.DimensionScale) ?
                new_annotation.Value.DimensionScale :
                default(double?));
            // These six outputs are built from dimOverrides. They show the source's overrides
            // merged with any supplied groups, or the source's overrides alone when nothing was
            // supplied.
            TrySetData(DA, outputs[3].Param.Name, () => AnnotationTextSettings.Attributes.From(dimOverrides));
            TrySetData(DA, outputs[4].Param.Name, () => AnnotationDimensionSettings.Attributes.From(dimOverrides));
            TrySetData(DA, outputs[5].Param.Name, () => AnnotationArrowSettings.Attributes.From(dimOverrides));
            TrySetData(DA, outputs[6].Param.Name, () => AnnotationUnitsSettings.Attributes.From(dimOverrides));
            TrySetData(DA, outputs[7].Param.Name, () => AnnotationLeaderSettings.Attributes.From(dimOverrides));
            TrySetData(DA, outputs[8].Param.Name, () => AnnotationToleranceSettings.Attributes.From(dimOverrides));

            // The override style is disposed after all outputs are set. The null check covers a
            // source without overrides where none were created.
            dimOverrides?.Dispose();
        }
    }
}
