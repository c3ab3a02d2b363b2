// Stand-in for the node editor's model content: ModelColor, a colour as model content shows it.
using System;
using System.Drawing;

namespace Grasshopper.Rhinoceros
{
    /// <summary>A colour; Color.Empty reads as no colour.</summary>
    public partial struct ModelColor : IEquatable<ModelColor>
    {
        public ModelColor(Color color) { Color = color; }

        public Color Color { get; }
        public bool IsEmpty => Color.IsEmpty;

        public static explicit operator ModelColor(Color color) => new ModelColor(color);

        public bool Equals(ModelColor other) => Color.ToArgb() == other.Color.ToArgb() && IsEmpty == other.IsEmpty;
        public override bool Equals(object obj) => obj is ModelColor other && Equals(other);
        public override int GetHashCode() => Color.ToArgb();

        public override string ToString() =>
            IsEmpty ? "None" : Color.A == 255 ? $"{Color.R},{Color.G},{Color.B}" : $"{Color.A},{Color.R},{Color.G},{Color.B}";
    }
}
