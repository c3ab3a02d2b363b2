/*
 * Grasshopper component that sorts a list of model content by the value of a named attribute,
 * outputting the reordered content and the matching keys. Before solving it tells the key
 * parameter which content types are arriving; while solving it reads each item's property by
 * reflection and turns missing or non-comparable values into null keys with a warning. It then
 * applies a stable sort. Pressing Escape can cut the scan and the output short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Rhino.Geometry;

namespace IOComponents.Rhinoceros.Filtering
{
    public class Component_OrderByAttribute : ZuiComponent
    {
        /// <summary>
        /// SolveInstance reads these by walking index 0 then 1, and BeforeSolveInstance addresses
        /// Params.Input[0] and [1] directly, so the order must stay.
        /// </summary>
        static readonly ParamDefinition[] inputs =
        {
            new ParamDefinition(new Grasshopper.Rhinoceros.Params.Param_ModelContent
            {
                Name = "Content",
                NickName = "C",
                Description = "The content to sort",
                Access = GH_ParamAccess.list
            }),
            new ParamDefinition(new Grasshopper.Rhinoceros.Params.Param_ModelAttributeKey
            {
                Name = "Key",
                NickName = "K",
                Description = "The key to use as the sorting criteria",
                BaseProperty = "UserText"
            }),
        };

        /// <summary>
        /// Values is hidden by default; it holds the keys in the same order as the Content output,
        /// null where no key was usable.
        /// </summary>
        static readonly ParamDefinition[] outputs =
        {
            new ParamDefinition(new Grasshopper.Rhinoceros.Params.Param_ModelContent
            {
                Name = "Content",
                NickName = "C",
                Description = "Input content sorted by value",
                Access = GH_ParamAccess.list
            }),
            new ParamDefinition(new Grasshopper.Kernel.Parameters.Param_GenericObject
            {
                Name = _Values_,
                NickName = _Values_.Substring(0, 1),
                Description = "The sorted list of values",
                Access = GH_ParamAccess.list,
                Hidden = true
            }, ParamRelevance.Primary),
        };

        public override GH_Exposure Exposure => GH_Exposure.tertiary | GH_Exposure.obscure;
        /// <summary>
        /// Identifies this component type in saved definitions, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{91f1eafc-4804-4f9f-96ad-35be27178c36}");
        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("OrderByAttribute");

        const string _Values_ = "Values";

        public Component_OrderByAttribute()
          : base("Order Content", "Order", "Order content by key", ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
        {
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void BeforeSolveInstance()
        {
            // Sets BaseDataTypes to the runtime type of every incoming item across all branches,
            // or null when none arrives, before any SolveInstance call.
            if (Params.Input[1] is Grasshopper.Rhinoceros.Params.Param_ModelAttributeKey keyParam)
            {
                var resourceData = Params.Input[0].VolatileData.AllData(true).Cast<ModelContent>();
                keyParam.BaseDataTypes = resourceData.Any()
                  ? resourceData.Select(x => x.GetType()).ToArray()
                  : null;
            }
            base.BeforeSolveInstance();
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int index = 0;
            if (Params.Input[1] is Grasshopper.Rhinoceros.Params.Param_ModelAttributeKey attribKey)
            {
                try
                {
                    // Each read advances index, so these calls must keep the order of the inputs
                    // array.
                    if (TryGetDataList(DA, inputs[index++].Param.Name, out ModelContent[]? data) &&
                        TryGetData(DA, inputs[index++].Param.Name, out GH_String? items) &&
                        data is not null &&
                        items is not null)
                    {
                        var entries = new List<(object?, ModelContent)>(data.Length);
                        // With no content or a blank key, entries stays empty and both outputs
                        // become empty lists.
                        if (data.Length > 0 && !string.IsNullOrWhiteSpace(items.Value))
                        {
                            foreach (var x in data.TakeWhileIsNotEscapeKeyDown(this))
                            {
                                object? v = null;
                                if (x != null)
                                {
                                    // A missing property warns and leaves v null; a
                                    // non-IComparable value warns and is reset to null, so the
                                    // comparer sees only comparable values or null, and the item
                                    // is still output.
                                    if (!ReflectionExtensions.TryGetPropertyValue(items.Value, x, out v, false))
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"'{items.Value}' is not defined on '{x}'");
                                    }
                                    else if (v is not IComparable)
                                    {
                                        AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Content can not be sorted by {items.Value}");
                                        v = null;
                                    }
                                }
                                entries.Add((v, x));
                            }
                        }
                        // OrderBy is stable, so items with equal keys, including all null keys,
                        // keep their input order; where nulls fall is up to
                        // StructuralObjectComparer.
                        var ordered = entries
                    .OrderBy(x => x.Item1, StructuralObjectComparer.Instance)
                    .TakeWhileIsNotEscapeKeyDown(this)
                    .ToArray();

                        int ii = 0;
                        // Both outputs read the same array, so content and values line up index by
                        // index even when Escape truncated it.
                        TrySetDataList(DA, outputs[ii++].Param.Name, () => ordered.Select(x => x.Item2));
                        TrySetDataList(DA, outputs[ii++].Param.Name, () => ordered.Select(x => x.Item1));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception becomes an error message on the component instead of
                    // propagating.
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, ex.Message);
                }
            }
        }
    }
}
