// Stand-in for the CAD host's SDK: where a model sits on the earth.
using Rhino.Geometry;

namespace Rhino.DocObjects
{
    /// <summary>The model compass (origin = base point, X = east, Y = north) tied to a latitude and longitude in degrees and an elevation in model units.</summary>
    public partial class EarthAnchorPoint
    {
        public string Name { get; set; } = string.Empty;
        public Plane ModelCompass { get; set; } = Plane.WorldXY;
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Elevation { get; set; }
        public EarthCoordinateSystem ElevationCoordinateSystem { get; set; } = EarthCoordinateSystem.GroundLevel;

        public EarthAnchorPoint Duplicate() => (EarthAnchorPoint)MemberwiseClone();
    }
}
