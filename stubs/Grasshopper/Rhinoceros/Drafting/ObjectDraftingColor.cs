// Stand-in for the node editor's model content: ObjectDraftingColor, where an object's print colour comes from.
using System.Drawing;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>The source of an object's print colour and, for a custom colour, the colour.</summary>
    public partial class ObjectDraftingColor : ModelValue<ObjectDraftingColor.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(ObjectPlotColorSource source, Color color) { Source = source; Color = color; }
            public ObjectPlotColorSource Source { get; set; }
            public Color Color { get; set; }
            public ModelData ToModelData() => new ObjectDraftingColor(this);
            public override string ToString() => Source == ObjectPlotColorSource.PlotColorFromObject ? $"{Source} {new ModelColor(Color)}" : Source.ToString();
        }

        public ObjectDraftingColor() { }
        public ObjectDraftingColor(Value value) : base(value) { }

        public ObjectPlotColorSource Source => values.Source;
        public Color Color => values.Color;

        public static implicit operator ObjectDraftingColor(Value value) => new ObjectDraftingColor(value);

        public override string DisplayName => values.ToString();
    }
}
