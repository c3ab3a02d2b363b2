/*
 * Reads, and optionally edits, the parent, name, notes and tags of one model content item.
 * SolveInstance gathers all five inputs. Only when more than the Content input is present does it
 * edit: it validates the new parent and name, takes the content's attributes, overwrites each
 * field whose input is not null, and rebuilds the content from those attributes. The content,
 * whether rebuilt or not, and its four fields are then written to the outputs in array order.
 */
using System;
using System.Drawing;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Model;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Content
{
    public class Component_ContentInformation : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{F03F9435-810E-4AFA-8A9B-ED4132554730}");
        protected override Bitmap Icon => Properties.Resources.ContentInformation_24x24;

        public Component_ContentInformation()
            : base("Content Information", "Information", "Get or set some information about Rhino content elements.",
                ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory)
        {
        }

        /// <summary>
        /// Every input except Content is optional. A null value keeps the current field, while any
        /// non-null value, even an empty string, is validated where a check exists and then
        /// replaces the field.
        /// </summary>
        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent
                {
                    Name = "Content", NickName = "C", Description = "The Rhino model content"
                },
                ParamRelevance.Binding),
            new ParamDefinition(new Param_String
                {
                    Name = "Parent", NickName = "P", Description = $"Content parent path.\r\n" +
                                                                   "To nest it, use the following schema:\r\n" +
                                                                   "\"Root::Parent\"\r\n" +
                                                                   "Else use an empty string.\r\n", Optional = true
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_String
                {
                    Name = "Name", NickName = "N", Description = "The content name", Optional = true
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_String
                {
                    Name = "Notes", NickName = "Nt", Description = "The content description", Optional = true
                },
                ParamRelevance.Secondary),
            new ParamDefinition(new Param_String
                {
                    Name = "Tags", NickName = "T", Description = "The content tags", Optional = true,
                    Access = GH_ParamAccess.list
                }, ParamRelevance.Primary)
        };
        /// <summary>
        /// The outputs mirror the inputs one to one, Content first, and SolveInstance sets them by
        /// position.
        /// </summary>
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent
                {
                    Name = "Content", NickName = "C", Description = "The Rhino model content"
                },
                ParamRelevance.Binding),
            new ParamDefinition(new Param_String
                {
                    Name = "Parent", NickName = "P", Description = $"Content parent path.\r\n" +
                                                                   "If nested, it will follow the schema:\r\n" +
                                                                   "\"Parent Root::Parent Name\"\r\n" +
                                                                   "Else will be an empty string.\r\n"
                },
                ParamRelevance.Primary),
            new ParamDefinition(new Param_String
                {
                    Name = "Name", NickName = "N", Description = "The content name"
                },
                ParamRelevance.Primary), new ParamDefinition(new Param_String
                {
                    Name = "Notes", NickName = "Nt", Description = "The content description"
                },
                ParamRelevance.Secondary),
            new ParamDefinition(new Param_String
                {
                    Name = "Tags", NickName = "T", Description = "The content tags", Access = GH_ParamAccess.list
                }, ParamRelevance.Primary)
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var param = 0;
            // Each read stops the solve as soon as TryGetData reports failure, before any output
            // is set.
            if (!TryGetData(DA, inputs[param++].Param.Name, out ModelContent content))
                return;
            if (!TryGetData(DA, inputs[param++].Param.Name, out string newParent))
                return;
            if (!TryGetData(DA, inputs[param++].Param.Name, out string newName))
                return;
            if (!TryGetData(DA, inputs[param++].Param.Name, out string newNotes))
                return;
            if (!TryGetDataList(DA, inputs[param++].Param.Name, out string[] newTags))
                return;

            // With only the Content input present, editing is skipped and the content passes
            // straight to the outputs.
            if (Params.Input.Count > 1)
            {
                // Both checks run before any attribute is changed, so a rejected parent or name
                // gives an error and no outputs instead of a half-edited result. The parent is
                // checked with the flag true and the name with false.
                if (newParent is not null)
                {
                    if (!content.IsValidContentName(newParent, true))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{newParent}' is not a valid parent path.");
                        return;
                    }
                }
                if (newName is not null)
                {
                    if (!content.IsValidContentName(newName, false))
                    {
                        AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{newName}' is not a valid content name.");
                        return;
                    }
                }
                // Edits are made on the attributes object returned by ToAttributes. The content
                // variable is replaced only by the ToModelData rebuild below, which is cast back
                // to ModelContent.
                var attribs = content?.ToAttributes();
                if (newParent is not null)
                    attribs.Parent = newParent;
                if (newName is not null)
                    attribs.Name = newName;
                if (newNotes is not null)
                    attribs.Notes = newNotes;
                // The incoming tag list replaces the existing tags as a whole rather than adding
                // to them.
                if (newTags is not null)
                    attribs.Tags = new ModelTags(newTags);
                content = attribs.ToModelData() as ModelContent;
            }

            var idx = 0;
            TrySetData(DA, outputs[idx++].Param.Name, () => content);
            // Parent and Name are converted to strings for output; with null content these yield
            // null.
            TrySetData(DA, outputs[idx++].Param.Name, () => content?.Parent.ToString());
            TrySetData(DA, outputs[idx++].Param.Name, () => content?.Name.ToString());
            TrySetData(DA, outputs[idx++].Param.Name, () => content?.Notes);
            TrySetDataList(DA, outputs[idx++].Param.Name, () => content.Tags);
        }
    }
}
