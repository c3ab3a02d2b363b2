// Stand-in for the node editor's model content: a linetype's pattern, ends, joins, width, taper and scaling, the standard linetypes, and the host's linetype.
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Grasshopper.Rhinoceros.Display;

namespace Grasshopper.Rhinoceros.Drafting
{
    public partial class ModelLinetype
    {
        public partial class Attributes
        {
            /// <summary>Lengths in millimetres: positive a line, negative a gap, 0 a dot; none is continuous.</summary>
            public double[] Segments { get; set; }
            public LineCapStyle? CapStyle { get; set; }
            public LineJoinStyle? JoinStyle { get; set; }
            public double? Width { get; set; }
            public ModelUnitSystem.Value? WidthUnits { get; set; }
            /// <summary>Points (position 0..1 along the curve, width).</summary>
            public Point2d[] TaperPoints { get; set; }
            public DisplayScalingStyle? ScalingStyle { get; set; }

            // Picked over the base From by the conversion from Linetype, so the pattern comes along with the name.
            internal void From(Linetype linetype)
            {
                base.From(linetype);
                Segments = linetype.GetSegments();
                CapStyle = linetype.LineCapStyle;
                JoinStyle = linetype.LineJoinStyle;
                Width = linetype.Width;
                WidthUnits = linetype.WidthUnits == UnitSystem.None ? ModelUnitSystem.Value.Pixels
                  : linetype.WidthUnits == UnitSystem.Unset ? ModelUnitSystem.Value.DocumentUnits : new ModelUnitSystem.Value(linetype.WidthUnits);
                TaperPoints = linetype.GetTaperPoints();
                ScalingStyle = linetype.AlwaysModelDistances ? DisplayScalingStyle.Model : DisplayScalingStyle.Drafting;
            }
        }

        Attributes Settings => (Attributes)Content;
        public double[] Segments => Settings.Segments;
        public LineCapStyle? CapStyle => Settings.CapStyle;
        public LineJoinStyle? JoinStyle => Settings.JoinStyle;
        public double? Width => Settings.Width;
        public ModelUnitSystem.Value? WidthUnits => Settings.WidthUnits;
        public Point2d[] TaperPoints => Settings.TaperPoints;
        public DisplayScalingStyle ScalingStyle => Settings.ScalingStyle ?? DisplayScalingStyle.Drafting;

        public static ModelLinetype Hidden => Standard("Hidden");
        public static ModelLinetype Dashed => Standard("Dashed");
        public static ModelLinetype DashDot => Standard("DashDot");
        public static ModelLinetype Center => Standard("Center");
        public static ModelLinetype Border => Standard("Border");
        public static ModelLinetype Dots => Standard("Dots");
        static ModelLinetype Standard(string name) => (ModelLinetype)Linetype.Defaults.All.First(x => x.Name == name);

        /// <summary>A host linetype of these settings (width units: None for pixels, Unset for the document's units).</summary>
        public Linetype ToLinetype(RhinoDoc doc = null)
        {
            var units = Settings.WidthUnits;
            var linetype = new Linetype
            {
                Name = Name.ToString(),
                LineCapStyle = CapStyle ?? LineCapStyle.Round,
                LineJoinStyle = JoinStyle ?? LineJoinStyle.Round,
                Width = Width ?? 0.0,
                WidthUnits = units is null || units.Value.IsPixels ? UnitSystem.None : units.Value.Space != ActiveSpace.None ? UnitSystem.Unset : units.Value.UnitSystem,
                AlwaysModelDistances = ScalingStyle == DisplayScalingStyle.Model,
            };
            linetype.SetSegments(Segments);
            linetype.SetTaperPoints(TaperPoints);
            return linetype;
        }
    }
}
