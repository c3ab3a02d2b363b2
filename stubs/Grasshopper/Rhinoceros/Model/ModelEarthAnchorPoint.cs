// Stand-in for the node editor's model content: ModelEarthAnchorPoint, where a model sits on the earth.
using System.Globalization;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>A model's location: the model compass (anchor plane), latitude and longitude in degrees, elevation in metres and what it is measured from.</summary>
    [TypeName("Model Earth Location")]
    public partial class ModelEarthAnchorPoint : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public Plane? ModelCompass { get; set; }
            public double? Latitude { get; set; }
            public double? Longitude { get; set; }
            public double? Elevation { get; set; }
            public EarthCoordinateSystem? ElevationCoordinateSystem { get; set; }

            public override ModelData ToModelData() => new ModelEarthAnchorPoint((Attributes)Copy());
        }

        public ModelEarthAnchorPoint() : base(new Attributes()) { }
        protected ModelEarthAnchorPoint(Attributes attributes) : base(attributes) { }

        Attributes Values => (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public Plane? ModelCompass => Values.ModelCompass;
        public double? Latitude => Values.Latitude;
        public double? Longitude => Values.Longitude;
        public double? Elevation => Values.Elevation;
        public EarthCoordinateSystem? ElevationCoordinateSystem => Values.ElevationCoordinateSystem;

        public override string DisplayName
        {
            get
            {
                string N(double? v) => v?.ToString("0.######", CultureInfo.InvariantCulture) ?? "?";
                var place = $"{N(Latitude)}°, {N(Longitude)}°, {N(Elevation)} m";
                return Name.IsEmpty ? place : $"{Name} ({place})";
            }
        }
    }
}
