// Stand-in for the node editor's model content: ModelHatchLine, one line family of a hatch pattern.
using System;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>A hatch pattern line: base point, angle (radians), offset (X the shift along the line, Y the distance between lines) and segments.</summary>
    public partial class ModelHatchLine : ModelValue<ModelHatchLine.Attributes>
    {
        public partial struct Attributes : ModelData.Attributes
        {
            public Point2d Base { get; set; }
            public double Angle { get; set; }
            public Vector2d Offset { get; set; }
            /// <summary>Lengths: positive a line, negative a gap, 0 a dot; none is a continuous line.</summary>
            public double[] Segments { get; set; }

            /// <summary>Scales every length: base, offset and segments.</summary>
            public void Scale(double factor)
            {
                Base *= factor;
                Offset *= factor;
                Segments = Segments?.Select(x => x * factor).ToArray();
            }

            public ModelData ToModelData() => new ModelHatchLine(this);
        }

        public ModelHatchLine() { }
        public ModelHatchLine(Attributes attributes) : base(attributes) { }

        public Attributes ToAttributes() => values;

        public static explicit operator ModelHatchLine(HatchLine line) => line is null ? null : new ModelHatchLine(new Attributes
        {
            Base = line.BasePoint,
            Angle = line.Angle,
            Offset = line.Offset,
            Segments = line.GetDashes(),
        });

        public HatchLine ToHatchLine()
        {
            var line = new HatchLine { BasePoint = values.Base, Angle = values.Angle, Offset = values.Offset };
            line.SetDashes(values.Segments);
            return line;
        }

        static string Text(double x) => x.ToString("0.######", CultureInfo.InvariantCulture);

        public override string DisplayName =>
            $"{Text(RhinoMath.ToDegrees(values.Angle))}° {values.Base} {values.Offset}" + (values.Segments?.Length > 0 ? " " + string.Join(",", values.Segments.Select(Text)) : string.Empty);
    }
}
