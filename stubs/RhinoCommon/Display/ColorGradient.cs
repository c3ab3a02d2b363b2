// Stand-in for the CAD host's display SDK: a colour gradient fill between two points (Rhino.Display.ColorGradient).
using Rhino.Geometry;

namespace Rhino.Display
{
    public enum GradientType { None = 0, Linear = 1, Radial = 2, LinearDisabled = 3, RadialDisabled = 4, Solid, LinearReflected, RadialReflected }

    /// <summary>A gradient of a kind from a start point to an end point; unset points are to be filled in by its user.</summary>
    public partial class ColorGradient
    {
        public GradientType GradientType { get; set; }
        public Point3d StartPoint { get; set; } = Point3d.Unset;
        public Point3d EndPoint { get; set; } = Point3d.Unset;

        public ColorGradient Duplicate() => (ColorGradient)MemberwiseClone();

        public override string ToString() => $"ColorGradient {GradientType} {StartPoint} {EndPoint}";
    }
}
