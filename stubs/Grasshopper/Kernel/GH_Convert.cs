// Stand-in for the node editor's conversions between values, text and geometry.
using System;
using System.Drawing;
using System.Globalization;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// Grasshopper's own enum also has Secondary = 2, which this stub leaves out; Primary and Both
    /// keep the same values.
    /// </summary>
    public enum GH_Conversion { Primary = 1, Both = 3 }

    public static partial class GH_Convert
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Converts a value (a goo is unwrapped first) to Q, as a text panel or a wire into a
        /// parameter of that kind would: numbers, integers, enums, booleans, colours, guids, dates,
        /// text, and geometry from the geometry stand-in's text forms.
        /// </summary>
        public static bool TryConvert<Q>(object source, out Q target)
        {
            if (TryConvert(source, typeof(Q), out var value) && value is Q q) { target = q; return true; }
            target = default;
            return false;
        }

        public static bool TryConvert(object source, Type type, out object target)
        {
            target = null;
            if (source is IGH_Goo goo && !type.IsInstanceOfType(source)) source = goo.ScriptVariable();
            if (source == null) return false;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsInstanceOfType(source)) { target = source; return true; }
            var text = (source as string)?.Trim();

            if (type == typeof(string)) { target = source is IFormattable f ? f.ToString(null, Invariant) : source.ToString(); return true; }
            if (type == typeof(double) || type == typeof(float))
            {
                double d;
                if (text != null) { if (!double.TryParse(text, NumberStyles.Float, Invariant, out d)) return false; }
                else if (source is bool b) d = b ? 1 : 0;
                else if (source is IConvertible && !(source is DateTime)) d = Convert.ToDouble(source, Invariant);
                else return false;
                target = type == typeof(float) ? (object)(float)d : d;
                return true;
            }
            if (type == typeof(int) || type == typeof(long) || type.IsEnum)
            {
                long i;
                if (text != null)
                {
                    if (type.IsEnum && !long.TryParse(text, out _) && TryParseEnum(type, text, out target)) return true;
                    if (!double.TryParse(text, NumberStyles.Float, Invariant, out var d) || d != Math.Round(d)) return false;
                    i = (long)d;
                }
                else if (source is bool b) i = b ? 1 : 0;
                else if (source is double d) { if (d != Math.Round(d)) return false; i = (long)d; }
                else if (source is Enum || source is IConvertible) i = Convert.ToInt64(source, Invariant);
                else return false;
                target = type.IsEnum ? Enum.ToObject(type, i) : type == typeof(int) ? (object)(int)i : i;
                return true;
            }
            if (type == typeof(bool))
            {
                if (text != null)
                {
                    if (bool.TryParse(text, out var b)) { target = b; return true; }
                    if (text.Equals("yes", StringComparison.OrdinalIgnoreCase) || text == "1") { target = true; return true; }
                    if (text.Equals("no", StringComparison.OrdinalIgnoreCase) || text == "0") { target = false; return true; }
                    return false;
                }
                if (source is IConvertible c && !(source is DateTime)) { target = Convert.ToDouble(c, Invariant) != 0; return true; }
                return false;
            }
            if (type == typeof(Color))
            {
                if (text != null) { if (!TryParseColor(text, out var color)) return false; target = color; return true; }
                if (source is int argb) { target = Color.FromArgb(argb); return true; }
                return false;
            }
            if (type == typeof(Guid)) { if (text != null && Guid.TryParse(text, out var g)) { target = g; return true; } return false; }
            if (type == typeof(DateTime)) { if (text != null && DateTime.TryParse(text, Invariant, DateTimeStyles.None, out var t)) { target = t; return true; } return false; }
            return TryConvertGeometry(source, text, type, out target);
        }

        static bool TryParseEnum(Type type, string text, out object target)
        {
            target = null;
            foreach (var name in Enum.GetNames(type))
                if (string.Equals(name, text, StringComparison.OrdinalIgnoreCase)) { target = Enum.Parse(type, name); return true; }
            return false;
        }

        static bool TryParseColor(string text, out Color color)
        {
            color = Color.Empty;
            var parts = text.Split(',');
            if (parts.Length == 3 || parts.Length == 4)
            {
                var v = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                    if (!int.TryParse(parts[i].Trim(), out v[i]) || v[i] < 0 || v[i] > 255) return false;
                color = parts.Length == 3 ? Color.FromArgb(v[0], v[1], v[2]) : Color.FromArgb(v[0], v[1], v[2], v[3]);
                return true;
            }
            var named = Color.FromName(text);
            if (!named.IsKnownColor) return false;
            color = named;
            return true;
        }

        static bool TryConvertGeometry(object source, string text, Type type, out object target)
        {
            target = null;
            if (type == typeof(Point3d))
            {
                if (text != null && Point3d.TryParse(text, out var p)) { target = p; return true; }
                if (source is Vector3d v) { target = new Point3d(v); return true; }
                if (source is Rhino.Geometry.Point pt) { target = pt.Location; return true; }
                return false;
            }
            if (type == typeof(Vector3d))
            {
                if (text != null && Vector3d.TryParse(text, out var v)) { target = v; return true; }
                if (source is Point3d p) { target = new Vector3d(p); return true; }
                return false;
            }
            if (type == typeof(Plane))
            {
                if (text != null && Plane.TryParse(text, out var pl)) { target = pl; return true; }
                if (source is Point3d p) { target = new Plane(p, Vector3d.ZAxis); return true; }
                if (source is Circle c) { target = c.Plane; return true; }
                return false;
            }
            if (type == typeof(Interval))
            {
                if (text != null && Interval.TryParse(text, out var i)) { target = i; return true; }
                if (text != null && double.TryParse(text, NumberStyles.Float, Invariant, out var d)) { target = new Interval(0, d); return true; }
                if (source is double n) { target = new Interval(0, n); return true; }
                return false;
            }
            if (type == typeof(Line))
            {
                if (text != null && Line.TryParse(text, out var l)) { target = l; return true; }
                if (source is LineCurve lc) { target = lc.Line; return true; }
                return false;
            }
            if (type == typeof(Circle))
            {
                if (text != null && Circle.TryParse(text, out var c)) { target = c; return true; }
                if (source is ArcCurve ac && ac.IsCompleteCircle) { target = new Circle(ac.Arc.Plane, ac.Arc.Radius); return true; }
                return false;
            }
            if (type == typeof(Arc))
            {
                if (text != null && Arc.TryParse(text, out var a)) { target = a; return true; }
                if (source is ArcCurve ac) { target = ac.Arc; return true; }
                return false;
            }
            if (type == typeof(Polyline))
            {
                if (text != null && Polyline.TryParse(text, out var pl)) { target = pl; return true; }
                if (source is Curve crv && crv.TryGetPolyline(out var poly)) { target = poly; return true; }
                return false;
            }
            if (typeof(Curve).IsAssignableFrom(type) || type == typeof(GeometryBase))
            {
                var curve = ToCurve(source, text);
                if (curve != null && type.IsInstanceOfType(curve)) { target = curve; return true; }
                if (type == typeof(GeometryBase) && source is Point3d p) { target = new Rhino.Geometry.Point(p); return true; }
                return false;
            }
            if (type == typeof(Brep) || type == typeof(Surface))
            {
                var curve = ToCurve(source, text);
                if (curve == null || !curve.IsClosed) return false;
                var breps = Brep.CreatePlanarBreps(curve, Rhino.RhinoMath.SqrtEpsilon);
                if (breps == null || breps.Length == 0) return false;
                target = type == typeof(Brep) ? (object)breps[0] : breps[0].Faces[0];
                return target != null && type.IsInstanceOfType(target);
            }
            return false;
        }

        static Curve ToCurve(object source, string text)
        {
            if (text != null) return Curve.TryParse(text, out var c) ? c : null;
            switch (source)
            {
                case Curve c: return c;
                case Line l: return new LineCurve(l);
                case Polyline p: return new PolylineCurve(p);
                case Circle c: return new ArcCurve(c);
                case Arc a: return new ArcCurve(a);
                default: return null;
            }
        }
    }
}
