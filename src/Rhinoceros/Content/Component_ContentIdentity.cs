/*
 * Reports identity details of one model content item, optionally re-pathing it first.
 * SolveInstance reads the content and an optional path. When a valid path is given, it rebuilds
 * the content through its attributes. It then fills the outputs strictly in the order of the
 * outputs array, using a running index. When the content carries a runtime id, FindId resolves
 * that id in the id's own document to decide whether the content is tracked in a cache; without a
 * runtime id, the cache outputs are left unset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using IOComponents.Rhinoceros.Cache;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Params;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;

namespace IOComponents.Rhinoceros.Content
{
    public class Component_ContentIdentity : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{ed9fbfde-1a0d-4469-a03f-feb54ac3e5cf}");
        protected override Bitmap Icon => Properties.Resources.ContentIdentity_24x24;

        public Component_ContentIdentity()
            : base("Content Identity", "Identity", "Retrieve some details about model content identity.",
                ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
        {
        }

        /// <summary>
        /// Content binds the component; Path is optional, so when no path arrives the input content
        /// goes through unchanged.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent
            {
                Name = "Content", NickName = "C", Description = "The model content"
            }, ParamRelevance.Binding),
            new ParamDefinition(new Param_String
                {
                    Name = "Path", NickName = "P", Description = $"The content full path name\r\n" +
                                                                 "Using \"Root::Parent::Name\" schema", Optional = true
                },
                ParamRelevance.Primary)
        };
        /// <summary>
        /// SolveInstance writes these outputs by position, so reordering or inserting entries here
        /// shifts which value lands in which output unless every idx step below changes to match.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent
                {
                    Name = "Content", NickName = "C", Description = "The input model content"
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
                {
                    Name = "Referenced", NickName = "Rd", Description = "Whether or not input content is the actual referenced content in the model."
                },
                ParamRelevance.Tertiary),
            new ParamDefinition(new Param_Guid
                {
                    Name = "Id", NickName = "Id", Description = "The model content Id"
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_Boolean
                {
                    Name = "Cached", NickName = "Cd", Description = "Whether or not input content is cached."
                },
                ParamRelevance.Tertiary),
            new ParamDefinition(new Param_String
                {
                    Name = "Cache Name", NickName = "Cn", Description = "Cache that contains this content."
                },
                ParamRelevance.Secondary),
            new ParamDefinition(new Param_String
                {
                    Name = "Path", NickName = "P", Description = $"The content full path name\r\n" +
                                                                 "Using \"Root::Parent::Name\" schema"
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_String
                {
                    Name = "Attributes", NickName = "A", Description = "The content attributes", Access = GH_ParamAccess.list
                },
                ParamRelevance.Secondary),
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Tries three lookups in order: manifest components, then render content, then views. It
        /// returns the first non-null hit. A null document returns null without any lookup.
        /// </summary>
        private static object FindId(RhinoDoc document, Guid id)
        {
            if (document is null)
                return null;
            object obj = document.Manifest.FindId(id);
            if (obj is null)
                obj = RenderContent.FromId(document, id);
            if (obj is null)
                obj = document.Views.Find(id);
            return obj;
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var param = 0;
            if (!TryGetData<ModelContent>(DA, inputs[param++].Param.Name, out var modelContent))
                return;
            if (!TryGetData<string>(DA, inputs[param++].Param.Name, out string path))
                return;
            // Null content ends the solve with no outputs set.
            if (modelContent is null)
            {
                return;
            }
            else
            {
                var idx = 0;
                GH_ReferencedData.IsReferencedData(modelContent);
                // A path is applied by converting the content to attributes, setting the path
                // there and building a new ModelContent from them. An invalid path stops the solve
                // with an error, before any output is written.
                if (path is not null)
                {
                    if (modelContent.IsValidContentName(path, null))
                    {
                        var attribs = modelContent.ToAttributes();
                        attribs.Path = path;
                        modelContent = attribs.ToModelData() as ModelContent;
                    }
                    else
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{path}' is not a valid content path.");
                        return;
                    }
                }

                TrySetData(DA, outputs[idx++].Param.Name, () => modelContent);
                // The runtime id decides where the Id output comes from: the runtime content id
                // when present, otherwise the content's own Id.
                var runtimeId = modelContent.Attribs.RuntimeId;
                if (runtimeId.HasValue)
                {
                    var _runtimeId = runtimeId.GetValueOrDefault();
                    // Referenced is true only when the runtime id has a document attached.
                    TrySetData(DA, outputs[idx++].Param.Name, () => _runtimeId.Document is not null);
                    TrySetData(DA, outputs[idx++].Param.Name, () => _runtimeId.ContentId);
                    var contentObject = FindId(_runtimeId.Document, _runtimeId.ContentId);
                    // Cached needs two things: FindId must resolve the id to an object in that
                    // document, and the tracking lookup must find track info for that object.
                    if (contentObject is not null && ModelContentTracking.TryGetTrackInfo(contentObject, out var trackInfo))
                    {
                        TrySetData(DA, outputs[idx++].Param.Name, () => true);
                        // A cache name that fails the component-name check is reported as an empty
                        // string rather than passed through.
                        TrySetData(DA, outputs[idx++].Param.Name, () => ModelComponent.IsValidComponentName(trackInfo.CacheName) ? trackInfo.CacheName : string.Empty);
                    }
                    else
                    {
                        TrySetData(DA, outputs[idx++].Param.Name, () => false);
                        TrySetData(DA, outputs[idx++].Param.Name, () => default(string));
                    }
                }
                else
                {
                    TrySetData(DA, outputs[idx++].Param.Name, () => false);
                    TrySetData(DA, outputs[idx++].Param.Name, () => modelContent.Id);
                    // Skips Cached and Cache Name so that Path and Attributes still land at output
                    // positions 5 and 6. Trace: idx runs 0 Content, 1 Referenced, 2 Id, and then 3
                    // plus 2 gives 5.
                    idx += 2;
                }

                TrySetData(DA, outputs[idx++].Param.Name, () => modelContent.Path);
                // Each line of the content details becomes one trimmed list item. Empty entries
                // are kept, so details text ending in a newline yields a trailing empty item, e.g.
                // "a" newline "b" newline gives "a", "b", "".
                TrySetDataList(DA, outputs[idx++].Param.Name, () => from x in ((ModelData)modelContent).ToDetails().Split(new[] { Environment.NewLine }, StringSplitOptions.None)
                                                                    select x.Trim());
            }
        }
    }
}
