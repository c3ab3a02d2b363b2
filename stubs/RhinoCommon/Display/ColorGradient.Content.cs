// Stand-in for the CAD host's display SDK: the colour stops of a gradient and how often it repeats.
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Rhino.Display
{
    /// <summary>A colour at a position along a gradient (0 at its start, 1 at its end).</summary>
    public partial struct ColorStop
    {
        public ColorStop(Color color, double position) { Color = color; Position = position; }

        public Color Color { get; set; }
        public double Position { get; set; }

        public override string ToString() => $"{Color.R},{Color.G},{Color.B} at {Position.ToString(CultureInfo.InvariantCulture)}";
    }

    public partial class ColorGradient
    {
        ColorStop[] stops = new ColorStop[0];

        /// <summary>How many times the gradient runs between its points; negative wraps instead of reflecting.</summary>
        public double Repeat { get; set; } = 1.0;

        public ColorStop[] GetColorStops() => (ColorStop[])stops.Clone();
        public void SetColorStops(IEnumerable<ColorStop> colorStops) => stops = colorStops?.ToArray() ?? new ColorStop[0];
    }
}
