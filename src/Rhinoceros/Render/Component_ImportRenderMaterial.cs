/*
 * Imports a Rhino render content file or a picture file and outputs it as a model material. A
 * relative path is resolved against the Render Content folder in the roaming support folder, and
 * the resolved path is reported. A loaded material is output directly. A loaded texture is wrapped
 * as the bitmap child of a new picture material. Anything else is an error. For an unnamed
 * texture, the picture is also opened so that a real-world size in meters can be derived from its
 * pixel count and resolution.
 */
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Rhinoceros.Render.Params;
using IOComponents.Properties;
using Rhino;
using Rhino.Render;
using System.Drawing;
using System.IO;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_ImportRenderMaterial : ZuiComponent
    {
        public override GH_Exposure Exposure => GH_Exposure.primary | GH_Exposure.obscure;

        public override Guid ComponentGuid => new Guid("{722DD73F-2B6A-494E-B361-1118BF63B9E2}");

        protected override System.Drawing.Bitmap Icon => Resources.ImportRenderMaterial_24x24;

        public Component_ImportRenderMaterial() : base("Import Model Material", "I-Material", "Import Model Material", ModuleOptions.ComponentsCategory, ModuleOptions.MaterialsSubcategory)
        {
        }

        static readonly ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition(new Param_FilePath()
            {
                Name = "File Path",
                NickName = "F",
                Description = $"The path to a rhino material file (*.rmtl){Environment.NewLine}Relative paths are solved using Rhino suport folder.",
                FileFilter = "All supported formats |*.rmtl;*.rtex;*.rcolor;*.bmp;*.jpg;*.jpeg;*.png;*.tif;*.tiff;*.tga;*.hdr;*.exr|Rhino Render Material (*.rmtl)|*.rmtl|Rhino texture files (*.rtex)|*.rtex|Rhino color files (*.rcolor)|*.rcolor|Windows Bitmap (*.bmp)|*.bmp|JPEG - JFIF Compliant (*.jpg,*.jpeg)|*.jpg;*.jpeg|Portable Network Graphics (*.png)|*.png|Tagged Image File Format (*.tif,*.tiff)|*.tif;*.tiff|Truevision Targa (*.tga)|*.tga|HDRi files (*.hdr)|*.hdr|OpenEXR files (*.exr)|*.exr|All files (*.*)|*.*",
            }),
        };
        static readonly ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition(
                new Param_ModelRenderMaterial()
                {
                    Name = "Material",
                    NickName = "M",
                    Description = "The Rhino model material.", 
                })
        };
        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        static string SupportFolder => Path.Combine(ModuleOptions.RoamingSupportLocalizationFolder, "Render Content");

        /// <summary>
        /// Returns null for picture formats the imaging library cannot decode.
        /// </summary>
        static Image TryLoadImage(string path)
        {
            // Image.FromFile throws OutOfMemoryException for files it cannot decode as pictures.
            // Only that exception becomes null; any other exception propagates to SolveInstance.
            try { return Image.FromFile(path); }
            catch (OutOfMemoryException) { return null; }
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            int inIndex = 0;
            if (!TryGetData(DA, inputs[inIndex++].Param.Name, out string v) || v == null) return;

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

            RenderContent content = RenderContent.LoadFromFile(v);
            switch (content)
            {
                case RenderMaterial renderMaterial:
                    int outIndex = 0;
                    DA.SetData(outputs[outIndex++].Param.Name, new ModelRenderMaterial(renderMaterial));
                    break;
                // The output must be a material, so a loaded texture becomes the 'bitmap-texture'
                // child of a new picture material that takes the texture's name.
                case RenderTexture textureMaterial:

                    RenderMaterial textureMaterial1 = RenderContentType.NewContentFromTypeId(ContentUuids.PictureMaterialType) as RenderMaterial;
                    // Only an unnamed texture, as loaded from a plain picture file, gets a name
                    // and, when the image can be read, a size derived from it; a named texture
                    // keeps its own settings.
                    if (string.IsNullOrEmpty(textureMaterial.Name))
                    {
                        textureMaterial.Name = Path.GetFileNameWithoutExtension(v);
                        // A null image is allowed here, because the using statement skips disposal
                        // of null. In that case the texture keeps only its new name.
                        using (Image image = TryLoadImage(v))
                        {
                            if (image != null)
                            {
                                textureMaterial.Fields.Set("rdk-texture-projection-mode", (int)TextureProjectionMode.WcsBox);
                                // Pixels divided by dots per inch give inches, and this factor
                                // converts inches to meters (0.0254). For example, 1200 px wide at
                                // 300 dpi is 4 in, or 0.1016 m.
                                double size = RhinoMath.UnitScale(UnitSystem.Inches, UnitSystem.Meters);
                                double images_width = image.Width / image.HorizontalResolution * size;
                                double images_height = image.Height / image.VerticalResolution * size;
                                // Only X and Y carry the picture's size; Z stays 0.
                                textureMaterial.Fields.Set("rdk-texture-size", new Rhino.Geometry.Vector3d(images_width, images_height, 0));
                            }
                        }
                    }
                    textureMaterial1.Name = textureMaterial.Name;
                    textureMaterial1.SetChild(textureMaterial, "bitmap-texture");

                    int outIndex1 = 0;
                    DA.SetData(outputs[outIndex1++].Param.Name, new ModelRenderMaterial(textureMaterial1));
                    break;
                // LoadFromFile produced nothing, so there is nothing to dispose.
                case null:
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{v}' is not a valid render material file.");
                    break;
                default:
                    // Content of another kind, such as an environment, is never output, so it is
                    // disposed here before the error is reported.
                    content.Dispose();
                    AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"'{v}' is not a valid render material file.");
                    break;
            }

        }
    }
}
