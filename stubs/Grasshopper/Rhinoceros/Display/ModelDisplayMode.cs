// Stand-in for the node editor's model content: ModelDisplayMode, a viewport display mode.
namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>A display mode (Wireframe, Shaded, Rendered...), by name.</summary>
    public partial class ModelDisplayMode : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelDisplayMode((Attributes)Copy());
        }

        public ModelDisplayMode() : base(new Attributes()) { }
        protected ModelDisplayMode(Attributes attributes) : base(attributes) { }

        protected override ModelContent.Attributes CastFromSource(object source) =>
            source is string text && !string.IsNullOrWhiteSpace(text) ? new Attributes { Name = text.Trim() } : null;
    }
}
