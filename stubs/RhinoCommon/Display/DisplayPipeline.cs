// Stand-in for the CAD host's display pipeline: it draws nothing and prints one line per draw call
// (what, where, colour), so that a preview can be read.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum PointStyle { Simple, ControlPoint, ActivePoint, X, RoundSimple }

    public partial class DisplayPipeline
    {
        public DisplayPipeline(RhinoViewport viewport, TextWriter output)
        {
            Viewport = viewport;
            Output = output;
        }

        public RhinoViewport Viewport { get; }
        public TextWriter Output { get; }
        /// <summary>
        /// Always 1 here; Rhino gives the scale of the screen the view is on.
        /// </summary>
        public float DpiScale => 1f;

        protected void Print(string what, params object[] where)
            => Output?.WriteLine("draw " + what + " " + string.Join(" ", where.Select(x => x is Color c ? Colour(c) : Convert.ToString(x, CultureInfo.InvariantCulture))));

        static string Colour(Color c) => c.A == 255 ? $"colour {c.R},{c.G},{c.B}" : $"colour {c.A},{c.R},{c.G},{c.B}";

        public void DrawPoint(Point3d point, Color color) => Print("point", point, color);
        public void DrawPoint(Point3d point, PointStyle style, int radius, Color color) => Print("point", point, style, radius, color);
        public void DrawPoints(IEnumerable<Point3d> points, PointStyle style, int radius, Color color) { foreach (var p in points) DrawPoint(p, style, radius, color); }
        public void DrawLine(Line line, Color color) => Print("line", line, color);
        public void DrawLine(Line line, Color color, int thickness) => Print("line", line, color, thickness);
        public void DrawLines(IEnumerable<Line> lines, Color color) { foreach (var l in lines) DrawLine(l, color); }
        public void DrawCurve(Curve curve, Color color, int thickness) => Print("curve", curve, color, thickness);
    }
}
