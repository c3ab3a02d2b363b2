// Stand-in for the node editor's model content: ModelRenderSun and ModelRenderSkylight, a document's lighting.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.Render;

namespace Grasshopper.Rhinoceros.Render
{
    /// <summary>
    /// A sun: placed by date, time and place, or under manual control by azimuth and altitude; unset
    /// values are null. The sun whose path is "Active" is the active document's sun.
    /// </summary>
    public partial class ModelRenderSun : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            double? azimuth, altitude;

            public bool? Enabled { get; set; }
            public bool? Manual { get; set; }
            public double? Intensity { get; set; }
            /// <summary>The local date and time at the sun's place (a UTC time where its kind says so).</summary>
            public System.DateTime? DateTime { get; set; }
            public bool? DaylightSavingEnabled { get; set; }
            public int? DaylightSavingMinutes { get; set; }
            public double? TimeZone { get; set; }
            public double? Latitude { get; set; }
            public double? Longitude { get; set; }
            public double? North { get; set; }
            /// <summary>Degrees clockwise from north: the one set, else (not under manual control) from the date, time and place.</summary>
            public double? Azimuth { get => azimuth ?? Solar()?.azimuth; set => azimuth = value; }
            /// <summary>Degrees above the horizon: the one set, else (not under manual control) from the date, time and place.</summary>
            public double? Altitude { get => altitude ?? Solar()?.altitude; set => altitude = value; }

            public System.DateTime? UtcDateTime => DateTime is System.DateTime t
                ? Sun.ToUniversalTime(t, TimeZone ?? 0, DaylightSavingEnabled == true ? DaylightSavingMinutes ?? 60 : 0)
                : (System.DateTime?)null;

            /// <summary>The direction the light travels, from the azimuth and altitude; null where they are unknown.</summary>
            public Vector3d? Direction => Azimuth is double az && Altitude is double alt ? Sun.LightDirection(az, alt, North ?? 90) : (Vector3d?)null;

            (double azimuth, double altitude)? Solar()
            {
                if (Manual == true || !(UtcDateTime is System.DateTime utc) || !(Latitude is double lat) || !(Longitude is double lon)) return null;
                Sun.SolarPosition(utc, lat, lon, out var az, out var alt);
                return (az, alt);
            }

            public override ModelData ToModelData() => new ModelRenderSun((Attributes)Copy());

            /// <summary>The document's sun; azimuth and altitude are kept only under manual control.</summary>
            public static Attributes From(RhinoDoc doc)
            {
                var sun = doc.RenderSettings.Sun;
                var a = new Attributes
                {
                    Enabled = sun.Enabled, Manual = sun.ManualControl, Intensity = sun.Intensity, DateTime = sun.DateTime,
                    DaylightSavingEnabled = sun.DaylightSaving, DaylightSavingMinutes = sun.DaylightSavingMinutes,
                    TimeZone = sun.TimeZone, Latitude = sun.Latitude, Longitude = sun.Longitude, North = sun.North,
                };
                if (sun.ManualControl) { a.Azimuth = sun.Azimuth; a.Altitude = sun.Altitude; }
                return a;
            }
        }

        public ModelRenderSun() : base(new Attributes()) { }
        protected ModelRenderSun(Attributes attributes) : base(attributes) { }

        /// <summary>The active document's sun.</summary>
        public static ModelRenderSun Active => RhinoDoc.ActiveDoc is RhinoDoc doc ? new ModelRenderSun(Attributes.From(doc)) : null;

        Attributes Values => Content.Path == "Active" && RhinoDoc.ActiveDoc is RhinoDoc doc ? Attributes.From(doc) : (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Values.Copy();

        public bool? Enabled => Values.Enabled;
        public double? Intensity => Values.Intensity;
        public System.DateTime? DateTime => Values.DateTime;
        public bool? DaylightSavingEnabled => Values.DaylightSavingEnabled;
        public int? DaylightSavingMinutes => Values.DaylightSavingMinutes;
        public double? TimeZone => Values.TimeZone;
        public double? Latitude => Values.Latitude;
        public double? Longitude => Values.Longitude;
        public double? North => Values.North;
        public double? Azimuth => Values.Azimuth;
        public double? Altitude => Values.Altitude;

        public override string DisplayName
        {
            get
            {
                var v = Values;
                string N(double? x) => x?.ToString("0.##", CultureInfo.InvariantCulture);
                var parts = new List<string> { Path, v.Enabled is bool on ? on ? "on" : "off" : null, v.Manual == true ? "manual" : null };
                if (v.DateTime is System.DateTime t) parts.Add(t.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture));
                if (v.TimeZone is double tz) parts.Add("UTC" + tz.ToString("+0.##;-0.##;+0", CultureInfo.InvariantCulture));
                if (v.Latitude != null) parts.Add($"latitude {N(v.Latitude)}°");
                if (v.Longitude != null) parts.Add($"longitude {N(v.Longitude)}°");
                if (v.North != null) parts.Add($"north {N(v.North)}°");
                if (v.Azimuth != null) parts.Add($"azimuth {N(v.Azimuth)}°");
                if (v.Altitude != null) parts.Add($"altitude {N(v.Altitude)}°");
                var text = string.Join(" ", parts.Where(x => !string.IsNullOrEmpty(x)));
                return text.Length > 0 ? text : "Sun";
            }
        }
    }

    /// <summary>A skylight: on or off, and the environment it uses where it does not use the background one.</summary>
    public partial class ModelRenderSkylight : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public bool? Enabled { get; set; }
            public bool? EnvironmentOverride { get; set; }
            public ModelRenderEnvironment Environment { get; set; }

            public override ModelData ToModelData() => new ModelRenderSkylight((Attributes)Copy());

            public static Attributes From(RhinoDoc doc)
            {
                var skylight = doc.RenderSettings.Skylight;
                var environment = doc.RenderEnvironments.FirstOrDefault(x => x.Id == skylight.EnvironmentId);
                return new Attributes { Enabled = skylight.Enabled, EnvironmentOverride = skylight.EnvironmentOverride, Environment = (ModelRenderEnvironment)environment };
            }
        }

        public ModelRenderSkylight() : base(new Attributes()) { }
        protected ModelRenderSkylight(Attributes attributes) : base(attributes) { }

        Attributes Values => (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Values.Copy();

        public bool? Enabled => Values.Enabled;
        public bool? EnvironmentOverride => Values.EnvironmentOverride;
        public ModelRenderEnvironment Environment => Values.Environment;

        public override string DisplayName =>
            $"Skylight{(Enabled is bool on ? on ? " on" : " off" : "")}{(EnvironmentOverride == true ? " with its own environment" : "")}{(Environment != null ? $" ({Environment.DisplayName})" : "")}";
    }
}
