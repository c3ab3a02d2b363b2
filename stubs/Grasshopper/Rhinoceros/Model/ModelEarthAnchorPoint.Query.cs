// Stand-in for the node editor's model content: a document's earth location as ModelEarthAnchorPoint, compared by value.
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Model
{
    public partial class ModelEarthAnchorPoint
    {
        public ModelEarthAnchorPoint(EarthAnchorPoint anchor) : base(new Attributes
        {
            Name = anchor.Name,
            ModelCompass = anchor.ModelCompass,
            Latitude = anchor.Latitude,
            Longitude = anchor.Longitude,
            Elevation = anchor.Elevation,
            ElevationCoordinateSystem = anchor.ElevationCoordinateSystem
        }) { }

        public override bool Equals(object obj) => obj is ModelEarthAnchorPoint other && Name == other.Name && ModelCompass == other.ModelCompass &&
            Latitude == other.Latitude && Longitude == other.Longitude && Elevation == other.Elevation && ElevationCoordinateSystem == other.ElevationCoordinateSystem;

        public override int GetHashCode() => (Latitude ?? 0).GetHashCode() ^ (Longitude ?? 0).GetHashCode() ^ (Elevation ?? 0).GetHashCode();
    }
}
