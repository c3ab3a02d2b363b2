// Stand-in for the node editor's model content: ObjectDisplayColor, where an object's display colour comes from.
using System.Drawing;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Display
{
    /// <summary>The source of an object's display colour and, for a custom colour, the colour.</summary>
    public partial class ObjectDisplayColor : ModelValue<ObjectDisplayColor.Value>
    {
        public partial struct Value : ModelData.Attributes
        {
            public Value(ObjectColorSource source, Color color) { Source = source; Color = color; }
            public ObjectColorSource Source { get; set; }
            public Color Color { get; set; }
            public ModelData ToModelData() => new ObjectDisplayColor(this);
            public override string ToString() => Source == ObjectColorSource.ColorFromObject ? $"{Source} {new ModelColor(Color)}" : Source.ToString();
        }

        public ObjectDisplayColor() { }
        public ObjectDisplayColor(Value value) : base(value) { }

        public ObjectColorSource Source => values.Source;
        public Color Color => values.Color;

        public static implicit operator ObjectDisplayColor(Value value) => new ObjectDisplayColor(value);
        public static explicit operator Value(ObjectDisplayColor value) => value.values;

        public override string DisplayName => values.ToString();
    }
}
