// Stand-in for the node editor's model content: ObjectDraftingLineWidth, where an object's print width comes from.
using System.Globalization;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>The source of an object's print width and, for a custom width, the width.</summary>
    public partial class ObjectDraftingLineWidth : ModelValue<ObjectDraftingLineWidth.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(ObjectPlotWeightSource source, double width) { Source = source; Width = width; }
            public ObjectPlotWeightSource Source { get; set; }
            public double Width { get; set; }
            public ModelData ToModelData() => new ObjectDraftingLineWidth(this);
            public override string ToString() => Source == ObjectPlotWeightSource.PlotWeightFromObject ? $"{Source} {Width.ToString(CultureInfo.InvariantCulture)}" : Source.ToString();
        }

        public ObjectDraftingLineWidth() { }
        public ObjectDraftingLineWidth(Value value) : base(value) { }

        public ObjectPlotWeightSource Source => values.Source;
        public double Width => values.Width;

        public static implicit operator ObjectDraftingLineWidth(Value value) => new ObjectDraftingLineWidth(value);

        public override string DisplayName => values.ToString();
    }
}
