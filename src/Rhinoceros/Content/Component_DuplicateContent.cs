/*
 * Produces a duplicate of one model content item, optionally under a new parent and name.
 * SolveInstance turns the content into attributes with ToAttributes(false, false), validates and
 * applies any parent or name given, and builds a new ModelContent from those attributes. The icon
 * depends on the prudery level, and the constructor subscribes DestroyIconCache to level changes
 * so the icon is rebuilt when the level changes.
 */
using System;
using System.Drawing;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Model;
using Rhino.DocObjects;

namespace IOComponents.Rhinoceros.Content
{
    public class Component_DuplicateContent : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary;
        public override Guid ComponentGuid => new Guid("{494D3EC5-C6B4-420E-9417-37278CF94EE2}");
        /// <summary>
        /// Levels at or below Heavy get the regular duplicate icon; higher levels get the
        /// alternative one.
        /// </summary>
        protected override Bitmap Icon => CentralSettings.PruderyLevel <= GH_PruderyFilter.Heavy
            ? Properties.Resources.DuplicateContent_24x24
            : Properties.Resources.Duplicate_Safe_24x24;

        public Component_DuplicateContent()
            : base("Duplicate Content", "C-Duplicate", $"Duplicates input content with a new identity." +
                   $"{Environment.NewLine}Clears the current content Id and optionally lets you set a new parent and name.",
                  ModuleOptions.ComponentsCategory, ModuleOptions.ContentSubcategory) => CentralSettings.PruderyLevelChanged += DestroyIconCache;

        private static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent { Name = "Content", NickName = "C", Description = "Model Content"}),
            new ParamDefinition(new Param_String { Name = "Parent", NickName = "P", Description = "New content parent", Optional = true}, ParamRelevance.Secondary),
            new ParamDefinition(new Param_String { Name = "Name", NickName = "N", Description = "New content name", Optional = true}, ParamRelevance.Primary),
        };
        private static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_ModelContent { Name = "Content", NickName = "C", Description = "Model Content"}),
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            var param = 0;
            if (!TryGetData<ModelContent>(DA, inputs[param++].Param.Name, out var content))
                return;
            // The results of these two reads are not checked, so the solve continues whether or
            // not a parent or name arrived; only non-null values are applied below.
            TryGetData<string>(DA, inputs[param++].Param.Name, out var parent);
            TryGetData<string>(DA, inputs[param++].Param.Name, out var name);

            var attribs = content.ToAttributes(false, false);
            if (parent is not null)
            {
                // An empty parent is accepted without the name check; any other parent must pass
                // IsValidComponentName.
                if (parent != string.Empty && !ModelComponent.IsValidComponentName(parent))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{parent}' is not a valid {content.TypeName} parent name");
                    return;
                }
                attribs.Parent = parent;
            }
            if (name is not null)
            {
                // An invalid name is rejected unless it is the empty string and the content is a
                // ModelObject. For example, an empty name on a ModelObject passes, while the same
                // empty name on any other content type errors whenever IsValidComponentName
                // rejects it.
                if (!ModelComponent.IsValidComponentName(name) && (name != string.Empty || !(content is ModelObject)))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid {content.TypeName} name");
                    return;
                }
                attribs.Name = name;
            }

            content = attribs.ToModelData() as ModelContent;

            var idx = 0;
            TrySetData(DA, outputs[idx++].Param.Name, () => content);
        }
    }
}
