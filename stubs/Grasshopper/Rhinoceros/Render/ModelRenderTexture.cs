// Stand-in for the node editor's model content: ModelRenderTexture, a render texture.
using Rhino.Render;

namespace Grasshopper.Rhinoceros.Render
{
    public partial class ModelRenderTexture : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public RenderTexture RenderTexture { get; set; }
            public override ModelData ToModelData() => new ModelRenderTexture((Attributes)Copy());
        }

        public ModelRenderTexture() : base(new Attributes()) { }
        protected ModelRenderTexture(Attributes attributes) : base(attributes) { }
        public ModelRenderTexture(RenderTexture texture)
            : this(new Attributes { Id = texture.Id, Name = texture.Name, Notes = texture.Notes, Tags = texture.Tags, RenderTexture = texture }) { }

        public static explicit operator ModelRenderTexture(RenderTexture texture) => texture is null ? null : new ModelRenderTexture(texture);

        public RenderTexture RenderTexture => ((Attributes)Content).RenderTexture;

        /// <summary>The parent content's name too, as "Material::Texture".</summary>
        public override string DisplayName => RenderTexture?.Parent is RenderContent parent ? $"{parent.TopLevelParent.Name}{ModelContentName.Separator}{base.DisplayName}" : base.DisplayName;
    }
}
