// Stand-in for the node editor's model content: ModelViewport and its kinds, standard and page viewports (the Viewports slice adds their views).
namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>A viewport of a document, by name.</summary>
    public abstract partial class ModelViewport : ModelContent
    {
        protected ModelViewport(ModelContent.Attributes attributes) : base(attributes) { }
    }

    /// <summary>A model viewport (Top, Front, Perspective...).</summary>
    public partial class ModelStandardViewport : ModelViewport
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelStandardViewport((Attributes)Copy());
        }

        public ModelStandardViewport() : base(new Attributes()) { }
        protected ModelStandardViewport(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => (Attributes)Content.Copy();

        protected override ModelContent.Attributes CastFromSource(object source) =>
            source is string text && !string.IsNullOrWhiteSpace(text) ? new Attributes { Name = text.Trim() } : null;
    }

    /// <summary>A page viewport (a layout).</summary>
    public partial class ModelPageViewport : ModelViewport
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelPageViewport((Attributes)Copy());
        }

        public ModelPageViewport() : base(new Attributes()) { }
        protected ModelPageViewport(Attributes attributes) : base(attributes) { }

        protected override ModelContent.Attributes CastFromSource(object source) =>
            source is string text && !string.IsNullOrWhiteSpace(text) ? new Attributes { Name = text.Trim() } : null;
    }
}
