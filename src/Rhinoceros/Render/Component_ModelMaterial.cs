/*
 * Provides a Grasshopper component that creates a Rhino model render material, or modifies an
 * existing one, from a name and a display shader, and reports the material's name and shader.
 * SolveInstance reads the inputs in the order of the static definitions. It rebuilds the material
 * through its attribute set only when a name or shader is given, then writes the outputs from the
 * result. The material output is filled only when an existing material or a name was supplied.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;
using Rhino.DocObjects;
using System;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_ModelMaterial : ZuiComponent
    {
        private static readonly ParamDefinition[] inputs = new[]
        {
            new ParamDefinition(new Param_ModelRenderMaterial
            {
                Name = "Material",
                NickName = "M",
                Description = "The Rhino model material",

                Optional = true,
            }, ParamRelevance.Binding),
            new ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "The name of the material",

                Optional = true
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_OGLShader
            {
                Name = "Shader",
                NickName = "S",
                Description = "The display material (ie. shader)",

                Optional = true,
            }, ParamRelevance.Primary)
        };
        private static readonly ParamDefinition[] outputs = new[]
        {
            new ParamDefinition(new Param_ModelRenderMaterial
            {
                Name = "Material",
                NickName = "M",
                Description = "The Rhino model material.",
            }, ParamRelevance.Binding),
            new ParamDefinition(new Param_String
            {
                Name = "Name",
                NickName = "N",
                Description = "The name of the material"
            }, ParamRelevance.Primary),
            new ParamDefinition(new Param_OGLShader
            {
                Name = "Shader",
                NickName = "S",
                Description = "The display material (ie. shader)"
            }, ParamRelevance.Primary)
        };

        public override GH_Exposure Exposure => GH_Exposure.primary;

        public override Guid ComponentGuid => new Guid("{7062df7c-7f0e-484b-9354-902a8762499a}");
        protected override System.Drawing.Bitmap Icon => BitmapExtension.LoadSVG("MaterialAttribute");

        public Component_ModelMaterial()
          : base("Model Material",
                "Material",
                "Model Material",
                ModuleOptions.ComponentsCategory, ModuleOptions.MaterialsSubcategory)
        { }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inputIndex = 0;
            // A failed read of the material or name stops the solve, but the shader read's result
            // is not checked, so the solve continues with whatever that read produced.
            if (!TryGetData<ModelRenderMaterial>(DA, inputs[inputIndex++].Param.Name, out var element)) return;
            if (!TryGetData<string>(DA, inputs[inputIndex++].Param.Name, out var name)) return;
            TryGetData<GH_Material>(DA, inputs[inputIndex++].Param.Name, out var shader);

            // A result counts as valid only if it starts from an existing material or gets a name;
            // a shader alone still builds a material for the Name and Shader outputs but leaves
            // the Material output null.
            bool valid = element != null || name != null;
            if (AnyHasValue(name, shader))
            {
                if (!valid) AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, $"Assign a 'Name' to create a new material,{System.Environment.NewLine}or use the 'Material' input to modify an existing one.");
                if (name != null && !ModelComponent.IsValidComponentName(name))
                {
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{name}' is not a valid material name.");
                    // An invalid name ends the solve right after the error, before any output is
                    // set.
                    return;
                }

                if (name != null || shader != null)
                {
                    // Starting from the existing material's attributes keeps its other settings;
                    // without one, a blank attribute set is filled in.
                    var attributes = element?.ToAttributes() ?? new ModelRenderMaterial.Attributes();

                    if (shader != null)
                    {
                        var material = shader.MaterialBestGuess();

                        // For a new material, the path defaults to the shader's material name
                        // unless the shader is of the Shader type; an explicit name overrides it
                        // below in either case.
                        if (element == null && shader.Type != GH_Material.MaterialType.Shader) attributes.Path = material.Name ?? string.Empty;
                        attributes.Notes = material.Notes;
                        attributes.Tags = material.Tags;
                        attributes.RenderMaterial = material;
                    }

                    if (name != null) attributes.Path = name;

                    // The edited attributes are turned back into a new model material, which
                    // replaces element for every output.
                    element = attributes.ToModelData() as ModelRenderMaterial;
                }
            }

            int outputIndex = 0;
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => valid ? element : null);
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => element?.Name);
            // Outputs null when there is no material or it cannot be cast to a shader.
            TrySetData(DA, outputs[outputIndex++].Param.Name, () => element?.CastTo<GH_Material>(out var material) ?? false ? material : null);
        }
    }
}
