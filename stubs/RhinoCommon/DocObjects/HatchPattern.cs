// Stand-in for the CAD host's SDK: hatch patterns, their lines, the standard patterns and the .pat file format.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>
    /// One family of parallel lines, in pattern coordinates: through BasePoint at Angle (radians),
    /// repeated every Offset (X along the line, Y across it), drawn with the dashes (a positive
    /// length is a line, a negative one a gap, 0 a dot); no dashes is a continuous line.
    /// </summary>
    public partial class HatchLine
    {
        double[] dashes = Array.Empty<double>();

        public double Angle { get; set; }
        public Point2d BasePoint { get; set; }
        public Vector2d Offset { get; set; }

        public double[] GetDashes() => (double[])dashes.Clone();
        public void SetDashes(IEnumerable<double> values) => dashes = values?.ToArray() ?? Array.Empty<double>();

        public HatchLine Duplicate() => (HatchLine)MemberwiseClone();
    }

    /// <summary>A named set of hatch lines; a pattern with no lines is a solid fill.</summary>
    public partial class HatchPattern : ModelComponent
    {
        List<HatchLine> lines = new List<HatchLine>();

        public string Description { get; set; }

        public HatchLine[] GetHatchLines() => lines.Select(x => x.Duplicate()).ToArray();
        public void SetHatchLines(IEnumerable<HatchLine> values) => lines = (values ?? Enumerable.Empty<HatchLine>()).Where(x => x != null).Select(x => x.Duplicate()).ToList();

        public HatchPattern Duplicate()
        {
            var copy = DuplicateComponent<HatchPattern>();
            copy.lines = lines.Select(x => x.Duplicate()).ToList();
            return copy;
        }

        /// <summary>The standard patterns, in .pat form; the host's hatchpatterns.txt holds the same.</summary>
        const string Standard = @"*Solid, Solid fill
*Hatch1, Lines at 45 degrees
45, 0, 0, 0, 0.125
*Hatch2, Pairs of lines at 45 degrees
45, 0, 0, 0, 0.25
45, 0, 0.0625, 0, 0.25
*Hatch3, Crossed lines at 45 degrees
45, 0, 0, 0, 0.125
135, 0, 0, 0, 0.125
*Dash, Dashed lines at 45 degrees
45, 0, 0, 0.0625, 0.125, 0.125, -0.0625
*Grid, Square grid
0, 0, 0, 0, 1
90, 0, 0, 0, 1
*Grid60, Grid of lines at 60 degrees
0, 0, 0, 0, 1
60, 0, 0, 0, 1
120, 0, 0, 0, 1
*Plus, Plus signs
0, 0, 0, 1, 1, 0.5, -0.5
90, 0.25, -0.25, 1, 1, 0.5, -0.5
*Squares, Squares
0, 0, 0, 0, 1, 1, -1
90, 0, 0, 0, 1, 1, -1
";

        /// <summary>The standard patterns of a new document: Solid, Hatch1, Hatch2, Hatch3, Dash, Grid, Grid60, Plus, Squares.</summary>
        public static class Defaults
        {
            public static HatchPattern[] All => Read(new StringReader(Standard));
            public static HatchPattern Solid => Find("Solid");
            public static HatchPattern Hatch1 => Find("Hatch1");
            public static HatchPattern Hatch2 => Find("Hatch2");
            public static HatchPattern Hatch3 => Find("Hatch3");
            public static HatchPattern Dash => Find("Dash");
            public static HatchPattern Grid => Find("Grid");
            public static HatchPattern Grid60 => Find("Grid60");
            public static HatchPattern Plus => Find("Plus");
            public static HatchPattern Squares => Find("Squares");
            static HatchPattern Find(string name) => All.First(x => x.Name == name);
        }

        /// <summary>The patterns of a .pat file; null when it cannot be read or a line is not a pattern line.</summary>
        public static HatchPattern[] ReadFromFile(string filename, bool quiet) => PatternFile.ReadFile(filename, Read);

        // "*Name, description" starts a pattern; each following line is
        // "angle, base x, base y, shift, offset[, dash...]" with the angle in degrees.
        static HatchPattern[] Read(TextReader reader) => PatternFile.Read(reader, (name, description) => new HatchPattern { Name = name, Description = description }, (pattern, text) =>
        {
            var fields = PatternFile.Numbers(text.Split(','));
            if (fields is null || fields.Length < 5) return false;
            var hatchLine = new HatchLine
            {
                Angle = RhinoMath.ToRadians(fields[0]),
                BasePoint = new Point2d(fields[1], fields[2]),
                Offset = new Vector2d(fields[3], fields[4]),
            };
            hatchLine.SetDashes(fields.Skip(5));
            pattern.lines.Add(hatchLine);
            return true;
        });

        /// <summary>Writes the patterns in .pat form; false when the file cannot be written.</summary>
        public static bool WriteToFile(string filename, IEnumerable<HatchPattern> patterns)
        {
            try
            {
                using (var writer = new StreamWriter(filename))
                {
                    foreach (var pattern in patterns.Where(x => x != null))
                    {
                        writer.WriteLine(string.IsNullOrEmpty(pattern.Description) ? $"*{pattern.Name}" : $"*{pattern.Name}, {pattern.Description}");
                        foreach (var l in pattern.lines)
                        {
                            var fields = new[] { RhinoMath.ToDegrees(l.Angle), l.BasePoint.X, l.BasePoint.Y, l.Offset.X, l.Offset.Y }.Concat(l.GetDashes());
                            writer.WriteLine(string.Join(", ", fields.Select(x => x.ToString("G15", CultureInfo.InvariantCulture))));
                        }
                    }
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }
    }
}
