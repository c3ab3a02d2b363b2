/*
 * Loads a Rhino render environment file and outputs it as a model environment. A relative path is
 * resolved against the Render Content folder inside the roaming support folder, and the resolved
 * path is reported as a message. A missing file, or content that is not an environment, ends the
 * solve with an error and no output.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;
using IOComponents.Properties;
using Rhino.Render;
using System.IO;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_ImportRenderEnvironment : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.quinary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{EFE1CFE1-A7D1-4AD5-BDC7-9532F5EDB0F5}");

        protected override System.Drawing.Bitmap Icon => Resources.ImportRenderEnvironment_24x24;

        public Component_ImportRenderEnvironment() : base("Import Model Environment", "I-Environment", "Import Model Environment", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
        {
        }

        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_FilePath()
            {
                Name = "File Path",
                NickName = "F",
                Description = $"The path to a rhino environment file (*.renv){Environment.NewLine}Relative paths are solved using Rhino suport folder.",
                FileFilter = "Rhino Render Environment (*.renv)|*.renv",
            }),
        };
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(
                new Param_ModelRenderEnvironment()
                {
                    Name = "Environment",
                    NickName = "E",
                    Description = "The Rhino model environtment.", 
                })
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        static string SupportFolder => Path.Combine(ModuleOptions.RoamingSupportLocalizationFolder, "Render Content");

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inIndex = 0;
            // A null path ends the solve with no output and no message.
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out string v) || v == null) return;

            // For example, 'Studio.renv' becomes SupportFolder combined with that name. Fully
            // qualified paths are used as given.
            if (!GH_FilePathUtils.IsFullyQualifiedPath(v))
            {
                v = Path.Combine(SupportFolder, v);
                AddRuntimeMessage(GH_RuntimeMessageLevel.Blank, $"Using '{v}'");
            }
            if (!File.Exists(v))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{v}' file is missing.");
                return;
            }

            // Content of any other kind, such as a material, falls to the else branch and is
            // reported as invalid.
            RenderContent content = RenderContent.LoadFromFile(v);
            if(content is RenderEnvironment e)
            {
                int outIndex = 0;
                DA.SetData(outputs[outIndex++].Param.Name, new ModelRenderEnvironment(e));
            }
            else
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{v}' is not a valid render environment file.");
            }
        }
    }
}
