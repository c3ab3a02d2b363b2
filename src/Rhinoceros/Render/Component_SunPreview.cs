/*
 * Previews the sun, or in moon mode a moon derived from the sun's settings, as a screen-sized disc
 * with a label in Rhino viewports, and outputs its position, light direction and colour. Each
 * solve reads a sun and an optional observer location, distance and scale, and fills unset sun
 * values from the document's active sun. In moon mode it computes the moon's position and phase
 * with its own astronomy routines. Solves append to a shared Bodies list that BeforeSolveInstance
 * empties first and DrawPreview later reads. The sun/moon choice is a single flag that is set from
 * the context menu and saved with the document.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Rhinoceros;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Model.Params;
using Grasshopper.Rhinoceros.Params;
using Grasshopper.Rhinoceros.Render;
using Grasshopper.Kernel.Types;

using Rhino;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.UI;

namespace IOComponents.Rhinoceros.Render
{
    public class Component_SunPreview : ZuiComponent
    {
        /// <summary>
        /// SolveInstance reads these by position through inputs[i++], so their order must match its
        /// reads: sun, location, distance, scale. The sun input defaults to the attributes of the
        /// sun at path "Active".
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] inputs = new ParamDefinition[]
        {
            new ParamDefinition
            (
                new Param_ModelContent
                {
                    Name        = "Sun",
                    NickName    = "S",
                    Description = "The sun to preview",
                }
                .SetDefaultValue(((ModelData.Attributes)new ModelRenderSun.Attributes { Path = "Active" }).ToModelData())
            ),
            new ParamDefinition
            (
                new Param_EarthAnchorPoint
                {
                    Name        = "Location",
                    NickName    = "L",
                    Description = "Observer location",
                    Optional    = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_Number
                {
                    Name        = "Distance",
                    NickName    = "D",
                    Description = "Sun distance from origin",
                    Optional    = true,
                },
                ParamRelevance.Primary
            ),
            new ParamDefinition
            (
                new Param_Number
                {
                    Name        = "Scale",
                    NickName    = "S",
                    Description = "Sun radius scale",
                    Optional    = true,
                },
                ParamRelevance.Primary
            ),
        };

        /// <summary>
        /// SolveInstance writes these by position through outputs[o++], so their order must stay
        /// position, direction, colour.
        /// </summary>
        private static readonly ZuiComponent.ParamDefinition[] outputs = new ParamDefinition[]
        {
            new ParamDefinition
            (
                new Param_Point
                {
                    Name        = "Position",
                    NickName    = "P",
                    Description = "Sun position",
                    Hidden      = true
                },
                ParamRelevance.Secondary
            ),
            new ParamDefinition
            (
                new Param_Vector
                {
                    Name        = "Direction",
                    NickName    = "D",
                    Description = "Sun light direction",
                },
                ParamRelevance.Secondary
            ),
            new ParamDefinition
            (
                new Param_Colour
                {
                    Name        = "Colour",
                    NickName    = "C",
                    Description = "Sun light colour",
                },
                ParamRelevance.Secondary
            ),
        };

        public override GH_Exposure Exposure => GH_Exposure.octonary | GH_Exposure.obscure;

        /// <summary>
        /// Saved documents identify the component by this value, so it must stay fixed.
        /// </summary>
        public override Guid ComponentGuid => new Guid("{4F381629-ECE5-4012-BA3C-1906311E8B2E}");

        protected override System.Drawing.Bitmap Icon => Properties.Resources.SunLight_Preview_24x24;

        public Component_SunPreview()
            : base("Sun Preview", "S-Preview", "Preview a sun or its related moon.", ModuleOptions.ComponentsCategory, ModuleOptions.SceneSubcategory)
        {
        }

        protected override ParamDefinition[] Inputs => inputs;
        protected override ParamDefinition[] Outputs => outputs;

        /// <summary>
        /// Noon on 1 January 2000, with an unspecified Kind. DateTime subtraction ignores Kind, so
        /// a UTC time measured against this value gives days as if both were UTC.
        /// </summary>
        private static readonly DateTime J2000Epoch = new DateTime(2000, 1, 1, 12, 0, 0);

        /// <summary>
        /// One previewed body from a single solve. Position is in the observer's local frame, and
        /// Transform maps that frame into the model.
        /// </summary>
        private struct Body
        { 
            public Transform Transform;
            public double    Distance;
            public Vector3d  Direction;
            public Point3d   Position;
            public double    Scale;
            public System.Drawing.Color Color;
            public string Label;
        }

        /// <summary>
        /// SolveInstance adds one entry for each solve that yields a direction. The list is emptied
        /// at the start of each solution and read by DrawPreview.
        /// </summary>
        private readonly List<Body> Bodies = new();

        /// <summary>
        /// Selects moon mode. It is toggled from the context menu and stored under the "Moon" key.
        /// </summary>
        private bool Moon;

        protected override void BeforeSolveInstance()
        {
            base.BeforeSolveInstance();

            // Set before solving, so the component shows the current mode even when a solve
            // returns early.
            Message = Moon ? "Moon" : "Sun";

            // Clearing the list here keeps bodies from an earlier solution out of the preview.
            Bodies.Clear();
        }

        /// <summary>
        /// Returns the sun's attributes with unset values filled from the document's active sun,
        /// and builds the viewport label. Manual suns get azimuth and altitude; other suns get
        /// time, zone, daylight saving and location, with the observer's latitude and longitude
        /// taking precedence over the active sun's. A value already set on the input is never
        /// overwritten, and with no active sun only the label is built.
        /// </summary>
        private ModelRenderSun.Attributes SolveAttributes(ModelRenderSun sun, ModelEarthAnchorPoint observer, out string label)
        {
            var att = sun.ToAttributes();

            label = string.Empty;

            var def = ModelRenderSun.Active;
            if (def != null)
            {
                // A null Manual flag counts as false, so such a sun is treated as driven by time
                // and place.
                if ((att.Manual ?? false))
                {
                    if (!att.Azimuth.HasValue) att.Azimuth = def.Azimuth;
                    if (!att.Altitude.HasValue) att.Altitude = def.Altitude;
                }
                else
                {
                    if (!att.DateTime.HasValue) att.DateTime = def.DateTime;
                    if (!att.TimeZone.HasValue) att.TimeZone = def.TimeZone;
                    if (!att.DaylightSavingEnabled.HasValue) att.DaylightSavingEnabled = def.DaylightSavingEnabled;
                    if (!att.DaylightSavingMinutes.HasValue) att.DaylightSavingMinutes = def.DaylightSavingMinutes;
                    if (!att.Latitude.HasValue) att.Latitude = observer?.Latitude ?? def.Latitude;
                    if (!att.Longitude.HasValue) att.Longitude = observer?.Longitude ?? def.Longitude;
                }
            }

            if ((att.Manual ?? false))
            {
                if (att.Altitude.HasValue)
                {
                    // The manual label shows the altitude to one decimal, e.g. 32.456 gives
                    // "∠32.5°".
                    label = string.Format("∠{0:0.0}°", att.Altitude.Value);
                }
            }
            else if (att.DateTime.HasValue)
            {
                // The time-driven label is hours and minutes, e.g. "14:05"; a UTC time appends
                // 'Z', giving "14:05Z".
                label = string.Format("{0:00}:{1:00}", att.DateTime.Value.Hour, att.DateTime.Value.Minute);

                if (att.DateTime.Value.Kind == DateTimeKind.Utc) label += 'Z';
            }


            return att;
        }

        /// <summary>
        /// Reads the inputs, works out the body's direction, distance and colour, writes the
        /// outputs and queues a Body for drawing. If any input read fails, the solve ends with no
        /// outputs and no body.
        /// </summary>
        protected override void SolveInstance(Grasshopper.Kernel.IGH_DataAccess DA)
        {
            int i = 0;

            // inputs
            if (!TryGetData(DA, inputs[i++].Param.Name, out ModelRenderSun sun)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out ModelEarthAnchorPoint observer)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out double? distance)) return;
            if (!TryGetData(DA, inputs[i++].Param.Name, out double? scale)) return;

            // get model unit system
            var modelUnitSystem = new ModelUnitSystem(Rhino.DocObjects.ActiveSpace.ModelSpace, Instances.ActiveRhinoDoc);

            // get default sun distance
            var defaultSunDistance = new ModelUnitSystem.Value(UnitSystem.AstronomicalUnits, null);

            // unify distance units
            double defaultDistance = (Moon ? 384400000 : defaultSunDistance.MetersPerUnit) / modelUnitSystem.MetersPerUnit;



            // defaultDistance, computed just above, is the moon's fixed distance in metres or one
            // astronomical unit, divided by the model's metres per unit. In a millimetre model the
            // moon default is 384400000 / 0.001 = 3.844e11 units. Only the time-driven moon branch
            // lowers the illumination.
            double illumination = 1;     // illumination, 0 (eclipsed) to 1 (full)

            var att = SolveAttributes(sun, observer, out string label);

            if (Moon)
            {
                if (!(att.Manual ?? false))
                {
                    var time = att.UtcDateTime.Value;

                    var phase = MoonPhase(time);

                    // Phases 0 and 1 give zero illumination and 0.5 gives full. For example, phase
                    // 0.25 gives 1 - 0.25 * 2 = 0.5, shown as "50%".
                    illumination = 1 - Math.Abs(phase - 0.5) * 2;

                    // Phases below 0.5 get one glyph and the rest the other, followed by the
                    // rounded percentage.
                    label += ((phase < 0.5) ? " ☽\uFE0E " : " ☾ ") + string.Format("{0:N0}%", illumination * 100);

                    double moonDistance = 0.0;  // distance
                        
                    (att.Azimuth, att.Altitude, moonDistance) = MoonHorizontalCoordinates(time, att.Longitude.Value, att.Latitude.Value);

                    // The computed distance, converted from metres to model units, replaces a
                    // missing or zero Distance input.
                    if (distance is null || distance == 0) distance = (moonDistance / modelUnitSystem.MetersPerUnit);
                }
                else
                {
                    // With a manual sun, the moon is placed opposite it: azimuth turned back 180
                    // degrees and altitude mirrored. For example, a sun at 120° and 30° gives a
                    // moon at -60° and -30°.
                    if (att.Azimuth.HasValue)
                    {
                        att.Azimuth = att.Azimuth - 180;
                    }    
                        
                    if (att.Altitude.HasValue)
                    {
                        att.Altitude = -att.Altitude;
                    }    
                        
                    if (att.Altitude.HasValue)
                    {
                        // Negating again makes the label show the sun's original altitude rather
                        // than the moon's.
                        label = string.Format("∠{0:0.0}°", -att.Altitude.Value);
                    }
                }

                att.Path = "Moon";
            }


            // Nothing is output or drawn when the attributes give no direction. The colour comes
            // from the altitude, and its HSV value is multiplied by the illumination, so a
            // half-lit moon has half the value.
            if (att.Direction is Vector3d direction)
            {
                // build colour from altitude
                var color = new ColorHSV(Rhino.Render.Sun.ColorFromAltitude(att.Altitude.Value));
                
                // scale for illumination
                color.V *= illumination;

                // Distance falls back to the default when it is absent or below Rhino's zero
                // tolerance, which also covers negative values. A disabled sun still outputs its
                // computed colour, but its body gets Color.Empty, which DrawPreview passes to
                // DrawPoint as an empty fill.
                var location = new Body
                { 
                    Transform =  (observer?.ModelCompass.HasValue ?? false) ? Transform.PlaneToPlane(Plane.WorldXY, observer.ModelCompass.Value) : Transform.Identity,
                    Distance  = !distance.HasValue || distance.Value < RhinoMath.ZeroTolerance ? defaultDistance : distance.Value,
                    Direction = direction,
                    Scale     = scale ?? 1.0,
                    Color     = att.Enabled ?? false ? (System.Drawing.Color)color : System.Drawing.Color.Empty,
                };
                // Direction is the light direction, pointing from the body toward the origin, so
                // the body sits at the origin minus direction times distance. For example,
                // direction (0,0,-1) at distance 10 gives (0,0,10).
                location.Position = Point3d.Origin - location.Direction * location.Distance;
                location.Label    = label;

                int o = 0;

                // outputs
                TrySetData(DA, outputs[o++].Param.Name, () => location.Transform * location.Position);
                // Outputs are mapped into the model through the observer's compass transform. The
                // Direction output is the light vector scaled by the distance, not a unit vector.
                TrySetData(DA, outputs[o++].Param.Name, () => location.Transform * location.Direction * location.Distance);
                TrySetData(DA, outputs[o++].Param.Name, () => (System.Drawing.Color)color);
 
                Bodies.Add(location);
            }
        }


        #region Computation

        /// <summary>
        /// Computes an integer-arithmetic Julian day number for a calendar date, subtracts the
        /// epoch and adds the hour fraction; a is -1 for January and February and 0 otherwise. For
        /// 2000-01-01 at hour 12 the integer part is 2451545, so the result is 2451545 - 2451545.5
        /// + 0.5 = 0.
        /// </summary>
        private static double JulianDay(int Y, int M, int D, double H, double epoch = 2451545.5)
        {
            int a = (M - 14) / 12;
            return (1461 * (Y + 4800 + a)) / 4 + (367 * (M - 2 - 12 * a)) / 12 - (3 * ((Y + 4900 + a) / 100)) / 4 + D - 32075 - epoch + H / 24.0;
        }

        /// <summary>
        /// Fractional days since J2000Epoch, negative for earlier times. The series below take this
        /// value as d.
        /// </summary>
        private static double JulianDay2000(DateTime date) => (date - J2000Epoch).TotalDays;

        private static double JulianCenturies(double d) => d / 36525.0;

        /// <summary>
        /// Mean sidereal angle in radians for d days, wrapped into [0, 2π) by adding ceil(-t/2π)
        /// full turns. For example, 7 rad becomes about 0.717 and -1 rad about 5.28.
        /// </summary>
        private static double SideralTime(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;

            var t = RhinoMath.ToRadians(280.46061837 + 360.98564736629 * d + 0.000387933 * TT - TTT / 38710000.0);

            return t + Math.Ceiling(-t / (2 * Math.PI)) * 2 * Math.PI;
        }

        /// <summary>
        /// Returns the obliquity in radians, as a cubic in centuries plus a small cosine term in
        /// omega.
        /// </summary>
        private static double EarthObliquity(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;

            var omega = RhinoMath.ToRadians(125.04 - 1934.136 * T);

            return RhinoMath.ToRadians(
                23.439291111
                - (46.815 * T
                - 0.00059 * TT
                + 0.001813 * TTT) / 3600.0
                + 0.00256 * Math.Cos(omega));
        }

        /// <summary>
        /// These polynomial angles are in radians and are not reduced to one turn; the sines and
        /// cosines that consume them do not need that.
        /// </summary>
        private static double MoonEclipticLongitude(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;
            var TTTT = TTT * T;

            return RhinoMath.ToRadians(
                  218.3164477
                + 481267.88123421 * T
                - 0.0015786 * TT
                + TTT / 538841.0
                - TTTT / 65194000.0);
        }
        private static double MoonMeanAnomaly(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;
            var TTTT = TTT * T;

            return RhinoMath.ToRadians(
                  134.9633964
                + 477198.8675055 * T
                + 0.0087414 * TT
                + TTT / 69699.0
                - TTTT / 14712000.0);
        }

        /// <summary>
        /// Returns an angle in radians, which MoonHorizontalCoordinates uses as the argument of the
        /// latitude sine.
        /// </summary>
        private static double MoonMeanDistance(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;
            var TTTT = TTT * T;

            return RhinoMath.ToRadians(
                  93.272095
                + 483202.0175233 * T
                - 0.0036539 * TT
                - TTT / 3526000.0
                + TTTT / 863310000.0);
        }

        /// <summary>
        /// Angle in radians, used as M in MoonPerturbations.
        /// </summary>
        private static double SunMeanAnomaly(double d)
        {
            var T = JulianCenturies(d);
            var TT = T * T;
            var TTT = TT * T;

            return RhinoMath.ToRadians(
                  357.5291092
                + 35999.0502909 * T
                - 0.0001536 * TT
                + TTT / 24490000.0);
        }


        /// <summary>
        /// Sums periodic corrections to the moon's longitude and latitude, both returned in
        /// radians, plus a distance term that MoonHorizontalCoordinates adds to its kilometre
        /// figure. The arguments mix the polynomial anomalies with terms linear in days that are
        /// computed here.
        /// </summary>
        private static (double, double, double) MoonPerturbations(double d)
        {
            // Mean anomalies of Sun, Moon and of arguments of latitude
            var M  = SunMeanAnomaly(d);
            var M1 = MoonMeanAnomaly(d);
            var F  = RhinoMath.ToRadians(125.1228 - 0.0529538083 * d);

            // Moon and Sun ecliptical longitudes
            var L  = RhinoMath.ToRadians(282.9404 + 0.00004709350 * d);
            var L1 = RhinoMath.ToRadians(318.0634 + 0.1643573223 * d);

            // f, l, e and c are the angle combinations fed to the correction sines, with e = l - f
            // and c = l - F.
            var f = M + L;
            var l = M1 + L1 + F;
            var e = l - f;
            var c = l - F;

            // The coefficients are in degrees; both sums are converted to radians at the return.
            var longitude = -1.274 * Math.Sin(M1 - 2 * e)
                    + 0.658 * Math.Sin(2 * e)
                    - 0.186 * Math.Sin(M) 
                    - 0.059 * Math.Sin(2 * M1 - 2 * e)
                    - 0.057 * Math.Sin(M1 - 2 * e + M)
                    + 0.053 * Math.Sin(M1 + 2 * e) 
                    + 0.046 * Math.Sin(2 * e - M)
                    + 0.041 * Math.Sin(M1 - M)
                    - 0.035 * Math.Sin(e) 
                    - 0.031 * Math.Sin(M1 + M)
                    - 0.015 * Math.Sin(2 * c - 2 * e) 
                    + 0.011 * Math.Sin(M1 - 4 * e);

            var latitude = 0.173 * Math.Sin(c - 2 * e)
                    - 0.055 * Math.Sin(M1 - c - 2 * e) 
                    - 0.046 * Math.Sin(M1 + c - 2 * e) 
                    + 0.033 * Math.Sin(c + 2 * e)
                    + 0.017 * Math.Sin(2 * M1 + c);

            var distance = -0.58 * Math.Cos(M1 - 2 * e) - 0.46 * Math.Cos(2 * e);

            return (RhinoMath.ToRadians(longitude), RhinoMath.ToRadians(latitude), distance);
        }
        /// <summary>
        /// Non-exact horizontal coordinates for the moon at the given time and location
        /// </summary>
        /// <param name="time">UTC time slot</param>
        /// <param name="_longitude">Longitude in Degrees</param>
        /// <param name="_latitude">Latitude in Degrees</param>
        /// <returns>Tuple containing azimuth and altitude in degrees and distance in meters</returns>
        public static (double, double, double) MoonHorizontalCoordinates(DateTime time, double _longitude, double _latitude)
        {
            _longitude = RhinoMath.ToRadians(_longitude);
            _latitude  = RhinoMath.ToRadians(_latitude);

            var d = JulianDay2000(time);

            var EL = MoonEclipticLongitude(d);
            var Ma = MoonMeanAnomaly(d);
            var MD = MoonMeanDistance(d);

            // Main longitude and latitude terms, plus a distance in kilometres that swings 20905
            // either side of 385001 with the anomaly.
            var longitude = EL + RhinoMath.ToRadians(6.289) * Math.Sin(Ma);
            var latitude  = RhinoMath.ToRadians(5.128) * Math.Sin(MD);
            var distance  = 385001.0 - 20905.0 * Math.Cos(Ma);

            var (longitude1, latitude1, distance1) = MoonPerturbations(d);

            longitude += longitude1;
            latitude  += latitude1;
            distance  += distance1;

            var ob = EarthObliquity(d);

            // Converts ecliptic longitude and latitude to right ascension and declination through
            // the obliquity; Atan2 keeps the ascension in the correct quadrant.
            var ascension = Math.Atan2(
                Math.Sin(longitude) * Math.Cos(ob) - Math.Tan(latitude) * Math.Sin(ob),
                Math.Cos(longitude));

            var declination = Math.Asin(
                Math.Sin(latitude) * Math.Cos(ob) + Math.Cos(latitude) * Math.Sin(ob) * Math.Sin(longitude));

            // Local hour angle: sidereal angle plus east-positive longitude minus right ascension.
            var hourAngle = SideralTime(d) + _longitude - ascension;


            // The value stored in azimuth is the altitude above the horizon and is returned
            // second. The bearing computed next is the compass angle and is returned first.
            var azimuth = Math.Asin(
                Math.Sin(declination) * Math.Sin(_latitude) +
                Math.Cos(declination) * Math.Cos(_latitude) * Math.Cos(hourAngle));

            // Acos yields only 0 to 180 degrees, so the hour-angle test that follows decides the
            // half of the circle.
            var bearing = Math.Acos((Math.Sin(declination) - Math.Sin(azimuth) * Math.Sin(_latitude)) / (Math.Cos(azimuth) * Math.Cos(_latitude)));

            azimuth = RhinoMath.ToDegrees(azimuth);
            bearing = RhinoMath.ToDegrees(bearing);

            // A positive hour-angle sine places the body west of the meridian, so the bearing is
            // mirrored to 360 - bearing.
            if (Math.Sin(hourAngle) > 0) bearing = 360 - bearing;

            // Kilometres times 1000 gives metres, which matches the metres-per-unit conversion in
            // SolveInstance.
            return (bearing, azimuth, distance * 1000.0);
        }

        /// <summary>
        /// Fraction of the lunar cycle, from the time's offset from 1970-01-01 plus four sine
        /// corrections. SolveInstance treats 0 and 1 as dark and 0.5 as full. Because % keeps the
        /// dividend's sign, a negative a returns a negative fraction.
        /// </summary>
        private static double MoonPhase(DateTime time)
        {
            const double LUNAR_MONTH_MS = 2551442844;

            var ms = (time - new DateTime(1970, 1, 1)).TotalMilliseconds;

            double correction1 = 0.00591997 * Math.Sin(ms / 5023359217.0 + 3.1705094);
            double correction2 = 0.017672776 * Math.Sin(ms / 378923968.0 - 1.5388144);
            double correction3 = 0.0038844429 * Math.Sin(ms / 437435791.0 + 2.0017235);
            double correction4 = 0.00041488 * Math.Sin(ms / 138539900.0 - 1.236334);

            var a = ms / LUNAR_MONTH_MS - 0.228535 + correction1 + correction2 - correction3 - correction4;

            return a % 1.0;
        }
        #endregion

        #region Hook

        public override bool IsPreviewCapable => !Locked;

        /// <summary>
        /// Returns an empty box when the sun input has no data, and a point box at the origin when
        /// there is no Location input or no location data. Otherwise it returns the box around
        /// every observer's compass origin, using the origin for observers without a compass.
        /// </summary>
        public override Rhino.Geometry.BoundingBox ClippingBox
        {
            get
            {
                if (Params.Input[0].DataType == Grasshopper.Kernel.GH_ParamData.@void)
                {
                    return Rhino.Geometry.BoundingBox.Empty;
                }

                var i = Params.IndexOfInputParam("Location");

                if (i < 0 || Params.Input[i].DataType == Grasshopper.Kernel.GH_ParamData.@void)
                {
                    return new BoundingBox(Point3d.Origin, Point3d.Origin);
                }

                return new BoundingBox(Params.Input[i].VolatileData.AllData(true).OfType<ModelEarthAnchorPoint>().Select(x => x.ModelCompass?.Origin ?? Point3d.Origin));
            }
        }

        public override void DrawViewportWires(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            // The wire pass draws only in wireframe preview mode, which leaves the mesh pass to
            // draw in other modes.
            if (args.Document.PreviewMode == Grasshopper.Kernel.GH_PreviewMode.Wireframe)
            {
                DrawPreview(args);
            }
        }

        public override void DrawViewportMeshes(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            DrawPreview(args);
        }

        /// <summary>
        /// Takes the point at parameter t on ray and checks its clip-space depth. It returns false
        /// only when that depth is outside the bound and the point lies on the positive side of
        /// viewPlane. Otherwise a point past the near or far bound is pulled onto that bound with
        /// its clip-space X and Y kept, so a distant body still appears at its screen position.
        /// </summary>
        static bool ClippedPointAt(Transform w2c, Transform c2w, Plane viewPlane, Line ray, double t, out Point3d point)
        {
            var p0 = ray.PointAt(t);
            var p1 = w2c * p0;

            bool clipNear = p1.Z < -0.9999995231628702;
            bool clipFar  = p1.Z >  0.9999995231628702;

            if (clipNear || clipFar)
            {
                if (viewPlane.DistanceTo(p0) > 0)
                {
                    point = p0;
                    return false;
                }

                if (clipNear) p0 = c2w * new Point3d(p1.X, p1.Y, -0.9999995231628702);
                else
                if (clipFar) p0 = c2w * new Point3d(p1.X, p1.Y, 0.9999995231628702);
            }

            point = p0;

            return true;
        }

        /// <summary>
        /// Draws each queued body as a disc of fixed screen size with a label above it, under that
        /// body's model transform.
        /// </summary>
        private void DrawPreview(Grasshopper.Kernel.IGH_PreviewArgs args)
        {
            if (Bodies.Count == 0)
                return;

            var display = args.Display;
            var view = args.Viewport;

            if (!view.GetFrustumNearPlane(out Plane frustumNearPlane))
                return;

            view.GetScreenPort(out var left, out var right, out _, out _, out _, out _);

            var cameraLocation = view.CameraLocation;
            var viewPlane = new Plane(cameraLocation, frustumNearPlane.XAxis, frustumNearPlane.YAxis);


            var color = Attributes.Selected ? args.WireColour_Selected : args.WireColour;

            var isPerspectiveProjection = view.IsPerspectiveProjection;

            // get pixel scale
            var pixelScale = display.DpiScale;

            // OpenGL matrices are column-major, so the 16 values are transposed into Rhino's
            // row-major Transform. Its inverse maps clip space back to world space.
            var v = display.GetOpenGLWorldToClip(false);

            var m = new Transform()
            {
                M00 = v[0],
                M01 = v[4],
                M02 = v[8],
                M03 = v[12],
                M10 = v[1],
                M11 = v[5],
                M12 = v[9],
                M13 = v[13],
                M20 = v[2],
                M21 = v[6],
                M22 = v[10],
                M23 = v[14],
                M30 = v[3],
                M31 = v[7],
                M32 = v[11],
                M33 = v[15],
            };

            m.TryGetInverse(out var inv);

            // Ordering by distance from the camera plane, largest first, lets nearer bodies draw
            // over farther ones.
            foreach (var location in Bodies.OrderByDescending(x => viewPlane.DistanceTo(x.Transform * x.Position)))
            {
                var position = location.Position;

                // A Line from the transformed origin, spanning the transformed direction and
                // evaluated at -Distance, gives the body's position. Bodies that ClippedPointAt
                // rejects are skipped.
                if (ClippedPointAt(m, inv, viewPlane, new Line(location.Transform * Point3d.Origin, location.Transform * location.Direction), -location.Distance, out position))
                {
                    display.PushModelTransform(location.Transform);
                    try
                    {
                        var transform = location.Transform;
                        transform.TryGetInverse(out var xform);



                        // The clipped point is in world coordinates, so the inverse brings it into
                        // the frame pushed above.
                        position.Transform(xform);

                        // The radius in pixels is 1% of the viewport width times Scale and the DPI
                        // factor, widened for longer lenses. A 1000-pixel-wide view at scale 1,
                        // DPI 1 and a 50 mm lens gives 10 pixels, which moon mode cuts to 7.5.
                        var radius = pixelScale * location.Scale * (right - left) * 0.01 * (isPerspectiveProjection ? (view.Camera35mmLensLength / 50.0) : 1.0);

                        if (Moon)
                        {
                            radius *= 0.75;
                        }

                        // pixelMmScale becomes pixels per world unit at the body and turns pixel
                        // sizes into world lengths.
                        view.GetWorldToScreenScale(location.Transform * position, out var pixelMmScale);
                        pixelMmScale /= pixelScale;

                        if (Attributes.Selected)
                        {
                            // Evaluating the ray radius/pixelMmScale closer to the origin than the
                            // body ends the dotted line short of the disc.
                            ClippedPointAt(m, inv, viewPlane, new Line(location.Transform * Point3d.Origin, location.Transform * location.Direction), ((radius / pixelMmScale) - location.Distance), out var point);
                            point.Transform(xform);
                            display.DrawDottedLine(Point3d.Origin, point, color);
                            display.DrawArrowHead(Point3d.Origin, location.Direction, color, 15.0 * pixelScale, 0.0);
                        }

                        // The camera axes are brought into the local frame, so the direction test
                        // and the label plane match the pushed transform.
                        var xAxis = xform * view.CameraX;
                        var yAxis = xform * view.CameraY;
                        var zAxis = xform * view.CameraZ;

                        var dot = location.Direction * zAxis;

                        // For a unit direction the dot lies in [-1, 1], giving alpha from 55 up to
                        // a cap of 255; for example, a dot of -0.5 gives 155. A NaN alpha skips
                        // the disc.
                        var alpha = RhinoMath.Clamp(255 + 200.0 * dot, 0, 255);

                        if (!double.IsNaN(alpha))
                            display.DrawPoint
                            (
                                position,
                                Rhino.Display.PointStyle.ActivePoint,
                                color,
                                location.Color.IsEmpty ? System.Drawing.Color.Empty : System.Drawing.Color.FromArgb((int)Math.Round(alpha), location.Color),
                                (float)radius, 
                                1, 0, 0,
                                true, 
                                true
                            );

                        using (var text3d = new Text3d(location.Label))
                        {
                            // The label plane sits (radius + 5) pixels above the disc centre and
                            // the text is 7 pixels high, both converted to world units, so the
                            // label keeps its screen size.
                            text3d.TextPlane = new Plane(position + yAxis * (radius + 5) / pixelMmScale, xAxis, yAxis);
                            text3d.Height = 7d / pixelMmScale;
                            text3d.HorizontalAlignment = Rhino.DocObjects.TextHorizontalAlignment.Center;
                            text3d.VerticalAlignment = Rhino.DocObjects.TextVerticalAlignment.BottomOfBoundingBox;

                            display.Draw3dText(text3d, color);
                        }
                    }
                    finally { display.PopModelTransform(); }
                }
            }
        }

        #endregion

        /// <summary>
        /// Adds Sun and Moon items, with the current mode checked. Both items share one handler
        /// that flips the flag.
        /// </summary>
        public override void AppendAdditionalMenuItems(System.Windows.Forms.ToolStripDropDown menu)
        {
            base.AppendAdditionalMenuItems(menu);

            Menu_AppendSeparator(menu);

            Menu_AppendItem(menu, "Sun", NightModeClick, null, enabled: true, !Moon);
            Menu_AppendItem(menu, "Moon", NightModeClick, null, enabled: true,  Moon);
        }

        private void NightModeClick(object sender, EventArgs e)
        {
            // Recording undo before the flip lets undo restore the earlier mode. Expiring
            // re-solves, so Message and Bodies follow the new mode.
            RecordUndoEvent($"Set {(Moon ? "moon" : "sun")} mode");

            Moon = !Moon;

            ExpireSolution(true);
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetBoolean("Moon", Moon);

            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            bool isOn = false;
            // Files without the key load in sun mode.
            Moon = reader.TryGetBoolean("Moon", ref isOn) ? isOn : false;

            return base.Read(reader);
        }
    }
}
