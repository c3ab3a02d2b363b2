// Stand-in for the node editor's canvas drawing: viewport, wire painter, palettes, grips, fonts and
// drawing helpers. They draw with GDI+ on whatever Graphics they are given.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Grasshopper.GUI.Canvas;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_PickBox { Window, Crossing }

    /// <summary>The part of the canvas on screen: canvas point = (screen point / Zoom) - Translation.</summary>
    public partial class GH_Viewport
    {
        public GH_Viewport(GH_Canvas canvas) { Canvas = canvas; }

        public GH_Canvas Canvas { get; }
        public float Zoom { get; set; } = 1f;
        public PointF Translation { get; set; }

        public RectangleF VisibleRegion => new RectangleF(-Translation.X, -Translation.Y, Canvas.Width / Zoom, Canvas.Height / Zoom);

        /// <summary>Whether the rectangle, grown by the margin on each side, overlaps the visible region.</summary>
        public bool IsVisible(ref RectangleF rec, float margin)
        {
            var grown = rec;
            grown.Inflate(margin, margin);
            return VisibleRegion.IntersectsWith(grown);
        }
    }

    /// <summary>Draws wires between grips on the canvas's Graphics, when it has one.</summary>
    public partial class GH_Painter
    {
        public GH_Painter(GH_Canvas canvas) { Canvas = canvas; }

        public GH_Canvas Canvas { get; }
        public Graphics Graphics { get; set; }

        public void DrawConnection(PointF from, PointF to, Color colour, float width)
        {
            if (Graphics is null) return;
            var bend = Math.Max(Math.Abs(to.X - from.X) * 0.5f, 20f);
            using (var pen = new Pen(colour, width))
                Graphics.DrawBezier(pen, from, new PointF(from.X + bend, from.Y), new PointF(to.X - bend, to.Y), to);
        }
    }

    public partial class GH_PaletteStyle
    {
        public GH_PaletteStyle(Color fill, Color edge, Color text) { Fill = fill; Edge = edge; Text = text; }

        public Color Fill { get; }
        public Color Edge { get; }
        public Color Text { get; }

        /// <summary>A vertical gradient from a lighter fill to the fill; a flat fill when zoomed far out.</summary>
        public Brush CreateBrush(RectangleF rec, float zoom)
        {
            if (zoom < 0.5f || rec.Height <= 0) return new SolidBrush(Fill);
            var top = Color.FromArgb(Fill.A, Math.Min(255, Fill.R + 40), Math.Min(255, Fill.G + 40), Math.Min(255, Fill.B + 40));
            return new LinearGradientBrush(rec, top, Fill, LinearGradientMode.Vertical);
        }
    }

    public static partial class GH_Skin
    {
        public static GH_PaletteStyle palette_normal_standard { get; set; } = new GH_PaletteStyle(Color.FromArgb(200, 200, 200), Color.Black, Color.Black);
        public static GH_PaletteStyle palette_normal_selected { get; set; } = new GH_PaletteStyle(Color.FromArgb(130, 210, 50), Color.FromArgb(0, 80, 0), Color.Black);
        public static GH_PaletteStyle palette_hidden_standard { get; set; } = new GH_PaletteStyle(Color.FromArgb(140, 140, 155), Color.Black, Color.White);
        public static GH_PaletteStyle palette_hidden_selected { get; set; } = new GH_PaletteStyle(Color.FromArgb(90, 160, 30), Color.FromArgb(0, 80, 0), Color.White);
        public static GH_PaletteStyle palette_locked_standard { get; set; } = new GH_PaletteStyle(Color.FromArgb(230, 230, 230), Color.Gray, Color.Gray);
        public static GH_PaletteStyle palette_locked_selected { get; set; } = new GH_PaletteStyle(Color.FromArgb(200, 230, 170), Color.Gray, Color.Gray);
    }

    public static partial class GH_CapsuleRenderEngine
    {
        public static void RenderInputGrip(Graphics graphics, float zoom, PointF location, bool visible) => RenderGrip(graphics, zoom, location, visible);
        public static void RenderOutputGrip(Graphics graphics, float zoom, PointF location, bool visible) => RenderGrip(graphics, zoom, location, visible);

        /// <summary>A small circle at the grip, drawn only where it is visible and the zoom shows it.</summary>
        static void RenderGrip(Graphics graphics, float zoom, PointF location, bool visible)
        {
            if (!visible || graphics is null || zoom < 0.5f) return;
            var rec = new RectangleF(location.X - 4, location.Y - 4, 8, 8);
            graphics.FillEllipse(Brushes.White, rec);
            graphics.DrawEllipse(Pens.Black, rec);
        }
    }
}

namespace Grasshopper.Kernel
{
    public static partial class GH_FontServer
    {
        static readonly Graphics measure = Graphics.FromImage(new Bitmap(1, 1));

        /// <summary>The standard font, adjusted to the screen's text size.</summary>
        public static Font StandardAdjusted { get; } = new Font(FontFamily.GenericSansSerif, 8f);

        /// <summary>The width in pixels the text takes in the font.</summary>
        public static int StringWidth(string text, Font font)
        {
            if (string.IsNullOrEmpty(text)) return 0;
            lock (measure) return (int)Math.Ceiling(measure.MeasureString(text, font).Width);
        }
    }
}

namespace Grasshopper.GUI
{
    public static partial class GH_GraphicsUtil
    {
        /// <summary>
        /// Appends a circular arc from <paramref name="start"/> to <paramref name="end"/> that leaves
        /// the start along <paramref name="tangent"/>; a straight line where no such arc exists.
        /// </summary>
        public static void AppendArc(PointF start, PointF end, SizeF tangent, GraphicsPath path)
        {
            float dx = start.X - end.X, dy = start.Y - end.Y;
            var chord = dx * dx + dy * dy;
            var length = (float)Math.Sqrt(tangent.Width * tangent.Width + tangent.Height * tangent.Height);
            if (chord < 1e-6f) return;
            if (length < 1e-6f) { path.AddLine(start, end); return; }
            float tx = tangent.Width / length, ty = tangent.Height / length;
            float nx = -ty, ny = tx;
            var along = nx * dx + ny * dy;
            if (Math.Abs(along) < 1e-6f) { path.AddLine(start, end); return; }
            var s = -chord / (2 * along);
            float cx = start.X + s * nx, cy = start.Y + s * ny;
            var radius = Math.Abs(s);
            var a0 = Math.Atan2(start.Y - cy, start.X - cx) * 180 / Math.PI;
            var a1 = Math.Atan2(end.Y - cy, end.X - cx) * 180 / Math.PI;
            // Angles grow clockwise on screen; the tangent of a growing angle θ is (-sin θ, cos θ).
            var theta = a0 * Math.PI / 180;
            var clockwise = tx * -Math.Sin(theta) + ty * Math.Cos(theta) > 0;
            var sweep = a1 - a0;
            if (clockwise) { while (sweep <= 0) sweep += 360; }
            else { while (sweep >= 0) sweep -= 360; }
            path.AddArc(cx - radius, cy - radius, 2 * radius, 2 * radius, (float)a0, (float)sweep);
        }

        public static void RenderCenteredText(Graphics graphics, string text, Font font, Color colour, PointF center)
        {
            if (graphics is null || string.IsNullOrEmpty(text)) return;
            using (var brush = new SolidBrush(colour))
            using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                graphics.DrawString(text, font, brush, center, format);
        }

        public static void RenderIcon(Graphics graphics, RectangleF box, Bitmap icon)
        {
            if (graphics is null || icon is null) return;
            graphics.DrawImage(icon, box);
        }
    }
}
