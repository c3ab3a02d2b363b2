// Stand-in for the node editor's model content: ModelAnnotationStyle, an annotation style (the Annotations slice adds its settings).
namespace Grasshopper.Rhinoceros.Annotations
{
    /// <summary>An annotation style, by name.</summary>
    public partial class ModelAnnotationStyle : ModelContent
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelAnnotationStyle((Attributes)Copy());
        }

        public ModelAnnotationStyle() : base(new Attributes()) { }
        protected ModelAnnotationStyle(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => (Attributes)Content.Copy();

        protected override ModelContent.Attributes CastFromSource(object source) =>
            source is string text && !string.IsNullOrWhiteSpace(text) ? new Attributes { Name = text.Trim() } : null;
    }
}
