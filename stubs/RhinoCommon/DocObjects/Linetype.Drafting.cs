// Stand-in for the CAD host's SDK: a linetype's pattern, ends, joins, width and taper, the standard linetypes and the .lin file format.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    public enum LineCapStyle { Round = 0, Flat = 1, Square = 2 }

    public enum LineJoinStyle { Round = 0, Miter = 1, Bevel = 2 }

    /// <summary>
    /// The pattern is a list of segment lengths: a positive length is a line, a negative one a gap,
    /// 0 a dot; no segments is a continuous line. Width is in WidthUnits, where None means screen
    /// pixels and Unset the document's model units. Taper points are (position 0..1, width).
    /// </summary>
    public partial class Linetype
    {
        double[] segments = Array.Empty<double>();
        Point2d[] taperPoints = Array.Empty<Point2d>();

        public double[] GetSegments() => (double[])segments.Clone();
        public void SetSegments(IEnumerable<double> values) => segments = values?.ToArray() ?? Array.Empty<double>();

        public LineCapStyle LineCapStyle { get; set; } = LineCapStyle.Round;
        public LineJoinStyle LineJoinStyle { get; set; } = LineJoinStyle.Round;
        public double Width { get; set; }
        public UnitSystem WidthUnits { get; set; } = UnitSystem.None;
        public Point2d[] GetTaperPoints() => (Point2d[])taperPoints.Clone();
        public void SetTaperPoints(IEnumerable<Point2d> points) => taperPoints = points?.ToArray() ?? Array.Empty<Point2d>();

        /// <summary>True when the segments are model lengths, false when they scale with the view (drafting).</summary>
        public bool AlwaysModelDistances { get; set; }

        const string Standard = @"*Hidden
A, 2, -1
*Dashed
A, 5, -2
*DashDot
A, 5, -1, 0, -1
*Center
A, 10, -2, 2, -2
*Border
A, 5, -2, 5, -2, 0, -2
*Dots
A, 0, -1
";

        /// <summary>The standard linetypes of a new document after the built-in Continuous: Hidden, Dashed, DashDot, Center, Border, Dots.</summary>
        public static class Defaults
        {
            public static Linetype[] All => Read(new StringReader(Standard));
        }

        /// <summary>The linetypes of a .lin file; null when it cannot be read or a line is not a pattern line.</summary>
        public static Linetype[] ReadFromFile(string path) => PatternFile.ReadFile(path, Read);

        // "*Name[, description]" starts a linetype; the next line "A, length, ..." holds its pattern.
        static Linetype[] Read(TextReader reader) => PatternFile.Read(reader, (name, description) => new Linetype { Name = name }, (linetype, text) =>
        {
            var fields = text.Split(',').Select(x => x.Trim()).ToList();
            if (fields[0].Equals("A", StringComparison.OrdinalIgnoreCase)) fields.RemoveAt(0);
            var lengths = PatternFile.Numbers(fields);
            if (lengths is null) return false;
            linetype.SetSegments(lengths);
            return true;
        });
    }
}
