// Stand-in for the CAD host's SDK: evaluation of the text fields of annotation text (Rhino.Runtime.TextFields).
// A field is written %<Function("argument",...)>% (PageNumber may add an offset: %<PageNumber() + 2>%); the functions
// evaluated here read user text, object names and layers, object geometry (area, length, volume, point coordinates),
// document values, block values and layouts; any other field, and all other text, stays as written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Runtime
{
    public static partial class TextFields
    {
        static readonly Regex Field = new Regex(@"%<\s*(\w+)\s*(?:\((.*?)\))?\s*(?:\+\s*(-?\d+)\s*)?>%");
        static readonly Regex Argument = new Regex("\"([^\"]*)\"");

        /// <summary>The text with each field the document answers replaced by its value; false where a field stays unevaluated.</summary>
        public static bool TryFormat(string text, RhinoDoc doc, out string result)
        {
            var ok = true;
            result = Field.Replace(text ?? string.Empty, match =>
            {
                var args = Argument.Matches(match.Groups[2].Value).Cast<Match>().Select(x => x.Groups[1].Value).ToArray();
                var value = doc is null ? null : Evaluate(match.Groups[1].Value, args, doc);
                // An offset is added to a numeric value; on other values the field stays.
                if (value != null && match.Groups[3].Success)
                    value = double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? Number(number + int.Parse(match.Groups[3].Value)) : null;
                ok &= value != null;
                return value ?? match.Value;
            });
            return ok;
        }

        static string Arg(string[] args, int index) => index < args.Length ? args[index] : null;

        static string Number(double value) => value.ToString(CultureInfo.InvariantCulture);

        static RhinoObject Object(RhinoDoc doc, string id) => Guid.TryParse(id, out var guid) ? doc.Objects.FindId(guid) : null;

        // A length in model units scaled to the unit named by the argument (the model's where none is named), raised to the power; null for an unknown unit.
        static string Measure(RhinoDoc doc, double? value, string units, int power)
        {
            var to = doc.ModelUnitSystem;
            if (value is null || units != null && !Enum.TryParse(units, out to)) return null;
            return Number(value.Value * Math.Pow(RhinoMath.UnitScale(doc.ModelUnitSystem, to), power));
        }

        static double? CurveArea(Curve curve) => AreaMassProperties.Compute(curve)?.Area;

        // Outer loops add, inner loops take away; null where a loop encloses nothing.
        static double? LoopsArea(IEnumerable<Curve> outer, IEnumerable<Curve> inner)
        {
            var areas = outer.Select(CurveArea).Concat(inner.Select(c => -CurveArea(c))).ToList();
            return areas.Contains(null) ? null : areas.Sum();
        }

        static IEnumerable<int[]> Polygons(Mesh mesh) => mesh.Faces.Select(f => f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C });

        static IEnumerable<Point3d[]> Triangles(Mesh mesh) => Polygons(mesh).SelectMany(p =>
            Enumerable.Range(1, p.Length - 2).Select(i => new Point3d[] { mesh.Vertices[p[0]], mesh.Vertices[p[i]], mesh.Vertices[p[i + 1]] }));

        static double? Area(GeometryBase geometry)
        {
            switch (geometry)
            {
                case Curve curve: return CurveArea(curve);
                case Surface surface: return Area(surface.ToBrep());
                case Hatch hatch: return LoopsArea(hatch.Get3dCurves(true), hatch.Get3dCurves(false));
                case Brep brep:
                    IEnumerable<Curve> Loops(BrepLoopType type) => brep.Loops.Where(l => l.LoopType == type).Select(l => l.To3dCurve());
                    return LoopsArea(Loops(BrepLoopType.Outer), Loops(BrepLoopType.Inner));
                case Mesh mesh: return Triangles(mesh).Sum(t => Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]).Length / 2);
                default: return null;
            }
        }

        // The volume a mesh encloses (signed tetrahedra from the origin): a mesh is closed where every edge joins two faces;
        // an open one only where open objects are allowed. The host's breps are planar faces, never closed: no brep volume.
        static double? Volume(GeometryBase geometry, bool open)
        {
            if (!(geometry is Mesh mesh)) return null;
            var edges = Polygons(mesh).SelectMany(p => p.Select((a, i) => (Math.Min(a, p[(i + 1) % p.Length]), Math.Max(a, p[(i + 1) % p.Length]))));
            if (!open && edges.GroupBy(e => e).Any(g => g.Count() != 2)) return null;
            return Math.Abs(Triangles(mesh).Sum(t => Vector3d.CrossProduct((Vector3d)t[0], (Vector3d)t[1]) * (Vector3d)t[2]) / 6);
        }

        // The layout named by id, else the active view where it is a layout.
        static RhinoPageView Page(RhinoDoc doc, string id) =>
            (Guid.TryParse(id, out var guid) ? doc.Views.Find(guid) : doc.Views.ActiveView) as RhinoPageView;

        static string Evaluate(string function, string[] args, RhinoDoc doc)
        {
            var obj = Object(doc, Arg(args, 0));
            switch (function)
            {
                case "ObjectName": return obj?.Attributes.Name ?? (obj is null ? null : string.Empty);
                case "ObjectLayer": return obj is null ? null : doc.Layers[obj.Attributes.LayerIndex]?.FullPath;
                case "UserText" when Arg(args, 0) == "block": return Arg(args, 3) ?? string.Empty;
                case "UserText": return obj?.Attributes.GetUserString(Arg(args, 1)) ?? (obj is null ? null : string.Empty);
                case "LayerName": return Guid.TryParse(Arg(args, 0), out var layer) ? doc.Layers.FindId(layer)?.FullPath : null;
                case "BlockName": return (obj as InstanceObject)?.InstanceDefinition?.Name;
                case "BlockDescription": return (obj as InstanceObject)?.InstanceDefinition?.Description;
                case "BlockInstanceCount": return doc.InstanceDefinitions.Find(Arg(args, 0))?.UseCount().ToString(CultureInfo.InvariantCulture);
                // Area("id"[,"units"]), CurveLength("id"[,"units"]), Volume("id"[,"units"],"True|False"): in the named unit, else in model units.
                case "Area": return Measure(doc, Area(obj?.Geometry), Arg(args, 1), 2);
                case "CurveLength": return Measure(doc, (obj?.Geometry as Curve)?.GetLength(), Arg(args, 1), 1);
                case "Volume": return Measure(doc, Volume(obj?.Geometry, args.LastOrDefault() == "True"), args.Length > 2 ? args[1] : null, 3);
                case "PointCoordinate":
                    // The axes named (of "XYZ"), in that order, separated by commas.
                    if (!(obj?.Geometry is Point point)) return null;
                    var axes = (Arg(args, 1) ?? "XYZ").ToUpperInvariant();
                    return string.Join(",", new[] { point.Location.X, point.Location.Y, point.Location.Z }.Where((_, i) => axes.Contains("XYZ"[i])).Select(Number));
                case "DocumentText": return doc.GetUserString(Arg(args, 0)) ?? string.Empty;
                case "Notes": return doc.Notes ?? string.Empty;
                case "ModelUnits": return doc.ModelUnitSystem.ToString();
                case "FileName":
                    // 1: the name without its folder; 2: without its extension.
                    var flags = int.TryParse(Arg(args, 0), out var f) ? f : 0;
                    var path = doc.Path ?? string.Empty;
                    if ((flags & 1) != 0) path = System.IO.Path.GetFileName(path);
                    return (flags & 2) != 0 ? System.IO.Path.ChangeExtension(path, null) : path;
                case "Date":
                case "DateModified":
                    // The date modified is the saved file's write time; an unsaved document is being modified now.
                    var culture = Arg(args, 1) is string name ? CultureInfo.GetCultureInfo(name) : CultureInfo.InvariantCulture;
                    var saved = function == "DateModified" && File.Exists(doc.Path ?? string.Empty);
                    return (saved ? File.GetLastWriteTime(doc.Path) : DateTime.Now).ToString(Arg(args, 0), culture);
                // Layouts: the page is the active view, where it is a layout; page numbers count from 1.
                case "NumPages": return doc.Views.GetPageViews().Length.ToString(CultureInfo.InvariantCulture);
                case "PageName": return Page(doc, null)?.PageName;
                case "PageNumber": return Page(doc, null) is RhinoPageView page ? Number(page.PageNumber + 1) : null;
                case "PageWidth": return Page(doc, null) is RhinoPageView wide ? Number(wide.PageWidth) : null;
                case "PageHeight": return Page(doc, null) is RhinoPageView high ? Number(high.PageHeight) : null;
                case "PaperName": return Page(doc, null)?.PaperName;
                // LayoutUserText("key") on the active layout, LayoutUserText("layout id","key") on that layout.
                case "LayoutUserText": return args.Length > 0 && Page(doc, args.Length > 1 ? args[0] : null) is RhinoPageView held ? held.GetUserString(args.Last()) ?? string.Empty : null;
                default: return null;
            }
        }
    }
}
