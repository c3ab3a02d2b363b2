// Stand-in for the CAD host's SDK: the document's sun, skylight and render settings. The sun's
// position comes from its date, time and place by the standard low-precision solar formulas.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Render
{
    public partial class RenderPropertyChangedEvent : EventArgs
    {
        internal RenderPropertyChangedEvent(RhinoDoc document, int context) { Document = document; Context = context; }
        public RhinoDoc Document { get; }
        public int Context { get; }
    }

    /// <summary>Settings kept by name; a change raises the owner's Changed event.</summary>
    public abstract partial class DocumentRenderProperties
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal DocumentRenderProperties(RhinoDoc document) { Document = document; }

        internal RhinoDoc Document { get; }

        /// <summary>False while a new document's defaults are set, which raise no event.</summary>
        protected bool Live { get; set; }

        protected T Get<T>([CallerMemberName] string key = null) => values.TryGetValue(key, out var v) ? (T)v : default;

        protected void Set<T>(T value, [CallerMemberName] string key = null)
        {
            if (values.TryGetValue(key, out var old) && Equals(old, value)) return;
            values[key] = value;
            if (Live) OnChanged();
        }

        protected abstract void OnChanged();
    }

    public partial class Sun : DocumentRenderProperties
    {
        /// <summary>A new model's sun: off, at the document's creation time, at latitude and longitude 0, north along +Y.</summary>
        internal Sun(RhinoDoc document) : base(document)
        {
            var now = DateTime.Now;
            DateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
            TimeZone = 0; DaylightSavingMinutes = 60; Latitude = 0; Longitude = 0; North = 90; Intensity = 1; Altitude = 45;
            Live = true;
        }

        public static event EventHandler<RenderPropertyChangedEvent> Changed;
        protected override void OnChanged() => Changed?.Invoke(this, new RenderPropertyChangedEvent(Document, 0));

        public bool Enabled { get => Get<bool>(); set => Set(value); }
        public bool ManualControl { get => Get<bool>(); set => Set(value); }
        public double Intensity { get => Get<double>(); set => Set(value); }
        /// <summary>The local date and time at the sun's place.</summary>
        public DateTime DateTime { get => Get<DateTime>(); set => Set(value); }
        public double TimeZone { get => Get<double>(); set => Set(value); }
        public bool DaylightSaving { get => Get<bool>(); set => Set(value); }
        public int DaylightSavingMinutes { get => Get<int>(); set => Set(value); }
        public double Latitude { get => Get<double>(); set => Set(value); }
        public double Longitude { get => Get<double>(); set => Set(value); }
        /// <summary>Degrees from the world X axis to north, counter-clockwise.</summary>
        public double North { get => Get<double>(); set => Set(value); }

        /// <summary>Degrees clockwise from north: set under manual control, else from the date, time and place.</summary>
        public double Azimuth { get => ManualControl ? Get<double>() : Position().azimuth; set => Set(value); }
        /// <summary>Degrees above the horizon: set under manual control, else from the date, time and place.</summary>
        public double Altitude { get => ManualControl ? Get<double>() : Position().altitude; set => Set(value); }

        (double azimuth, double altitude) Position()
        {
            SolarPosition(ToUniversalTime(DateTime, TimeZone, DaylightSaving ? DaylightSavingMinutes : 0), Latitude, Longitude, out var azimuth, out var altitude);
            return (azimuth, altitude);
        }

        /// <summary>A local time as UTC: less the time zone's hours and the daylight saving minutes; a UTC time as it is.</summary>
        public static DateTime ToUniversalTime(DateTime local, double timeZoneHours, int daylightSavingMinutes) =>
            local.Kind == DateTimeKind.Utc ? local : DateTime.SpecifyKind(local.AddHours(-timeZoneHours).AddMinutes(-daylightSavingMinutes), DateTimeKind.Utc);

        /// <summary>
        /// The sun's azimuth (degrees clockwise from north) and altitude (degrees above the horizon)
        /// seen from a place (degrees, east and north positive) at a UTC time.
        /// </summary>
        public static void SolarPosition(DateTime utc, double latitude, double longitude, out double azimuth, out double altitude)
        {
            double Rad(double deg) => deg * Math.PI / 180.0;
            double Deg(double rad) => rad * 180.0 / Math.PI;
            var d = (utc - new DateTime(2000, 1, 1, 12, 0, 0, DateTimeKind.Utc)).TotalDays;
            var g = Rad(357.529 + 0.98560028 * d);                                  // mean anomaly
            var q = 280.459 + 0.98564736 * d;                                       // mean longitude
            var l = Rad(q + 1.915 * Math.Sin(g) + 0.020 * Math.Sin(2 * g));         // ecliptic longitude
            var e = Rad(23.439 - 0.00000036 * d);                                   // obliquity
            var ra = Math.Atan2(Math.Cos(e) * Math.Sin(l), Math.Cos(l));
            var dec = Math.Asin(Math.Sin(e) * Math.Sin(l));
            var gmst = Rad(280.46061837 + 360.98564736629 * d);                     // sidereal angle at Greenwich
            var h = gmst + Rad(longitude) - ra;                                     // hour angle
            var lat = Rad(latitude);
            altitude = Deg(Math.Asin(Math.Sin(lat) * Math.Sin(dec) + Math.Cos(lat) * Math.Cos(dec) * Math.Cos(h)));
            azimuth = (Deg(Math.Atan2(-Math.Sin(h) * Math.Cos(dec), Math.Sin(dec) * Math.Cos(lat) - Math.Cos(dec) * Math.Sin(lat) * Math.Cos(h))) + 360) % 360;
        }

        /// <summary>The direction light travels from a body at an azimuth and altitude, with north at an angle from the X axis.</summary>
        public static Vector3d LightDirection(double azimuth, double altitude, double north)
        {
            double Rad(double deg) => deg * Math.PI / 180.0;
            var a = Rad(north - azimuth);
            var alt = Rad(altitude);
            return -new Vector3d(Math.Cos(alt) * Math.Cos(a), Math.Cos(alt) * Math.Sin(a), Math.Sin(alt));
        }

        /// <summary>Sunlight's colour by altitude: deep orange at the horizon, warm white high up.</summary>
        public static Color4f ColorFromAltitude(double altitudeDegrees)
        {
            var s = Math.Max(0, Math.Min(1, altitudeDegrees / 45.0));
            s = s * s * (3 - 2 * s);
            return new Color4f(1f, (float)(0.35 + 0.6 * s), (float)(0.1 + 0.75 * s), 1f);
        }
    }

    public partial class Skylight : DocumentRenderProperties
    {
        internal Skylight(RhinoDoc document) : base(document) { Live = true; }

        public static event EventHandler<RenderPropertyChangedEvent> Changed;
        protected override void OnChanged() => Changed?.Invoke(this, new RenderPropertyChangedEvent(Document, 0));

        public bool Enabled { get => Get<bool>(); set => Set(value); }
        /// <summary>Whether the skylight uses its own environment rather than the background one.</summary>
        public bool EnvironmentOverride { get => Get<bool>(); set => Set(value); }
        public Guid EnvironmentId { get => Get<Guid>(); set => Set(value); }
    }

    public partial class RenderSettings
    {
        public enum EnvironmentUsage { Background, Reflection, Skylighting }
        public enum EnvironmentPurpose { Standard, ForRendering }

        readonly RhinoDoc document;

        internal RenderSettings(RhinoDoc document)
        {
            this.document = document;
            Sun = new Sun(document);
            Skylight = new Skylight(document);
        }

        public Sun Sun { get; }
        public Skylight Skylight { get; }
        public Guid BackgroundEnvironmentId { get; set; }

        /// <summary>The environment used for the purpose: the skylight's own when it overrides, else the background one.</summary>
        public RenderEnvironment RenderEnvironment(EnvironmentUsage usage, EnvironmentPurpose purpose)
        {
            var id = usage == EnvironmentUsage.Skylighting && Skylight.EnvironmentOverride ? Skylight.EnvironmentId : BackgroundEnvironmentId;
            return document.RenderEnvironments.FirstOrDefault(x => x.Id == id);
        }
    }
}
