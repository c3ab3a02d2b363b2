// Stand-in for the node editor's model content: ModelHatchPattern, a hatch pattern (the Drafting slice adds its lines).
namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>A hatch pattern, by name.</summary>
    public partial class ModelHatchPattern : ModelContent
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelHatchPattern((Attributes)Copy());
        }

        public ModelHatchPattern() : base(new Attributes()) { }
        protected ModelHatchPattern(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => (Attributes)Content.Copy();

        /// <summary>Text names a pattern: the active document's pattern of that name, else a pattern known only by name.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            if (!(source is string text) || string.IsNullOrWhiteSpace(text)) return null;
            var found = ActiveDoc?.HatchPatterns.FindName(text.Trim());
            return found != null ? ((ModelHatchPattern)found).Content : new Attributes { Name = text.Trim() };
        }
    }
}
