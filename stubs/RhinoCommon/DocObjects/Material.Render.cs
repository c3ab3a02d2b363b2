// Stand-in for the CAD host's SDK: a document material's render content.
using Rhino.Display;
using Rhino.Render;

namespace Rhino.DocObjects
{
    public partial class Material
    {
        RenderMaterial renderMaterial;

        /// <summary>The material's render content; a basic material of its name and colour until one is given.</summary>
        public RenderMaterial RenderMaterial
        {
            get
            {
                if (renderMaterial is null)
                {
                    renderMaterial = (RenderMaterial)RenderContentType.NewContentFromTypeId(ContentUuids.BasicMaterialType);
                    renderMaterial.Name = Name;
                    renderMaterial.Fields.Set("diffuse", new Color4f(DiffuseColor));
                }
                renderMaterial.DocumentOwner = IsDeleted ? null : Document;
                return renderMaterial;
            }
            set => renderMaterial = value;
        }
    }
}
