// Stand-in for the CAD host's SDK: colours with float channels (Color4f) and in hue, saturation, value (ColorHSV).
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Rhino.Display
{
    public partial struct Color4f
    {
        public Color4f(float red, float green, float blue, float alpha) { R = red; G = green; B = blue; A = alpha; }
        public Color4f(Color color) : this(color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f) { }

        public float R { get; }
        public float G { get; }
        public float B { get; }
        public float A { get; }

        public static Color4f White => new Color4f(1, 1, 1, 1);

        static int Byte(float f) => (int)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);
        public Color AsSystemColor() => Color.FromArgb(Byte(A), Byte(R), Byte(G), Byte(B));

        public override string ToString() => string.Join(",", new[] { R, G, B, A }.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }

    public partial struct ColorHSV
    {
        /// <summary>Hue in 0..1 turns; saturation, value and alpha in 0..1.</summary>
        public ColorHSV(Color4f rgb)
        {
            var max = Math.Max(rgb.R, Math.Max(rgb.G, rgb.B));
            var min = Math.Min(rgb.R, Math.Min(rgb.G, rgb.B));
            var c = max - min;
            double h = c == 0 ? 0 : max == rgb.R ? (rgb.G - rgb.B) / c : max == rgb.G ? 2 + (rgb.B - rgb.R) / c : 4 + (rgb.R - rgb.G) / c;
            H = (h / 6 + 1) % 1;
            S = max == 0 ? 0 : c / max;
            V = max;
            A = rgb.A;
        }

        public double H { get; set; }
        public double S { get; set; }
        public double V { get; set; }
        public double A { get; set; }

        public Color4f ToColor4f()
        {
            double h = H * 6, c = V * S, x = c * (1 - Math.Abs(h % 2 - 1)), m = V - c;
            var (r, g, b) = h < 1 ? (c, x, 0.0) : h < 2 ? (x, c, 0.0) : h < 3 ? (0.0, c, x) : h < 4 ? (0.0, x, c) : h < 5 ? (x, 0.0, c) : (c, 0.0, x);
            return new Color4f((float)(r + m), (float)(g + m), (float)(b + m), (float)A);
        }

        public static explicit operator Color(ColorHSV hsv) => hsv.ToColor4f().AsSystemColor();
    }
}
