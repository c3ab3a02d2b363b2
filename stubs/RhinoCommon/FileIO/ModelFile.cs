// Stand-in for the CAD host's SDK: how the stand-in document is written to and read from files.
// .3dm is the stand-in's own XML of the document; .obj is plain OBJ (v, p, l, f, g, o lines);
// .stl is STL (ASCII, or binary when the options ask for it); any other export is a plain text
// header of its options followed by the same OBJ lines, so that every export reads back.
using System;
using System.Collections.Generic;
using Color = System.Drawing.Color;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;
using Rhino.Collections;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
    static partial class ModelFile
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;
        const int CurveSamples = 32;
        const string TextMark = "written by the IOComponents stand-in host as plain text";

        #region dispatch
        public static bool Export(RhinoDoc doc, string path, ArchivableDictionary options)
        {
            if (doc is null || string.IsNullOrEmpty(path))
                return false;
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                // In this stub, .3dm is written as XML of the document's settings, tables and
                // geometry, unlike Rhino, which writes the binary openNURBS 3dm format; only this
                // stub's Read3dm reads these files back.
                case ".3dm": return Write3dm(doc, path);
                case ".obj": return WriteObj(doc, path, null);
                case ".stl": return WriteStl(doc, path, options != null && options.TryGetBool("BinaryFile", out var binary) && binary);
                // Every other extension, such as DWG, IGES, STEP, SAT, STL's neighbours or
                // SketchUp, is written here as a text header plus the OBJ lines of the model,
                // whereas Rhino writes each real file format through its export plug-ins.
                default: return WriteText(doc, path, options);
            }
        }

        public static void Read(RhinoDoc doc, string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".3dm": Read3dm(doc, path); break;
                case ".stl": ReadStl(doc, path); break;
                case ".obj": ReadObj(doc, File.ReadAllLines(path)); break;
                default:
                    // Only the plain text exports of this stand-in are read in other formats.
                    var lines = File.ReadAllLines(path);
                    // Rhino imports real files of these formats; this stub reads only files whose
                    // first line carries its own TextMark header and throws FormatException for
                    // anything else.
                    if (lines.Length == 0 || !lines[0].StartsWith("# ") || !lines[0].Contains(TextMark))
                        throw new FormatException($"'{path}' is not a file this stand-in wrote");
                    ReadObj(doc, lines);
                    break;
            }
        }

        static bool Save(string path, Action<string> write)
        {
            try
            {
                write(path);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return false;
            }
        }
        #endregion

        #region 3dm
        public static bool Write3dm(RhinoDoc doc, string path) => Save(path, p => To3dm(doc).Save(p));

        static XElement To3dm(RhinoDoc doc)
        {
            var settings = WriteProperties(new XElement("settings"), doc);
            settings.SetAttributeValue("CurrentLayerIndex", doc.Layers.CurrentLayerIndex);
            settings.SetAttributeValue("LinetypeScale", Text(doc.Linetypes.LinetypeScale));
            return new XElement("model",
                new XAttribute("format", "IOComponents stand-in 3dm"),
                settings,
                UserStrings(doc.GetUserStrings()),
                new XElement("layers", doc.Layers.Select(x => Component("layer", x))),
                new XElement("linetypes", doc.Linetypes.Select(x => Component("linetype", x))),
                new XElement("materials", doc.Materials.Select(x => Component("material", x))),
                new XElement("groups", doc.Groups.Select(x => Component("group", x))),
                new XElement("instanceDefinitions", doc.InstanceDefinitions.Select(x =>
                    Component("instanceDefinition", x).AddContent(x.GetObjects().Select(ObjectElement)))),
                new XElement("objects", doc.Objects.All.Where(x => !x.IsDeleted && !x.IsInstanceDefinitionGeometry).Select(ObjectElement)));
        }

        static XElement AddContent(this XElement element, IEnumerable<XElement> content)
        {
            element.Add(content);
            return element;
        }

        static XElement Component(string name, ModelComponent component)
        {
            var element = WriteProperties(new XElement(name), component);
            if (component.IsDeleted)
                element.SetAttributeValue("IsDeleted", "true");
            element.Add(UserStrings(component.GetUserStrings()));
            return element;
        }

        static XElement ObjectElement(RhinoObject obj)
        {
            var attributes = WriteProperties(new XElement("attributes"), obj.Attributes);
            var groups = obj.Attributes.GetGroupList();
            if (groups != null)
                attributes.SetAttributeValue("Groups", string.Join(" ", groups));
            attributes.Add(UserStrings(obj.Attributes.GetUserStrings()));
            return new XElement("object", attributes, GeometryElement(obj));
        }

        static XElement UserStrings(System.Collections.Specialized.NameValueCollection strings) =>
            new XElement("userStrings", strings.AllKeys.Select(k => new XElement("string", new XAttribute("key", k), new XAttribute("value", strings[k]))));

        static XElement GeometryElement(RhinoObject obj)
        {
            var element = new XElement("geometry");
            switch (obj)
            {
                case InstanceObject instance:
                    element.SetAttributeValue("kind", "Instance");
                    element.SetAttributeValue("definition", instance.InstanceDefinition.Index);
                    element.Value = TransformText(instance.InstanceXform);
                    return element;
            }
            return GeometryElement(element, obj.Geometry);
        }

        // Points, point clouds and meshes as lists of numbers; curves in the geometry stand-in's
        // own text form where it reads back (lines, polylines, arcs, circles), NURBS curves as
        // degree and control points, any other curve as points along it; a brep as its loops.
        static XElement GeometryElement(XElement element, GeometryBase geometry)
        {
            switch (geometry)
            {
                case Point point:
                    element.SetAttributeValue("kind", "Point");
                    element.Value = Text(point.Location);
                    break;
                case NurbsCurve nurbs:
                    element.SetAttributeValue("kind", "NurbsCurve");
                    element.SetAttributeValue("degree", nurbs.Degree);
                    element.Value = Text(nurbs.Points.Select(x => x.Location));
                    break;
                case Curve curve:
                    element.SetAttributeValue("kind", "Curve");
                    // Rhino's 3dm keeps every curve exactly; here a curve whose ToString does not
                    // parse back is stored as its polyline, or as CurveSamples + 1 = 33 evenly
                    // spaced parameter samples, so it reads back as a polyline.
                    element.Value = Curve.TryParse(curve.ToString(), out _) ? curve.ToString() : new Polyline(CurvePoints(curve)).ToString();
                    break;
                case Brep brep:
                    element.SetAttributeValue("kind", "Brep");
                    element.Add(brep.Loops.Select(x => GeometryElement(new XElement("loop"), x.To3dCurve())));
                    break;
                case PointCloud cloud:
                    element.SetAttributeValue("kind", "PointCloud");
                    element.Add(new XElement("points", Text(cloud.GetPoints())));
                    if (cloud.ContainsNormals)
                        element.Add(new XElement("normals", Text(cloud.GetNormals().Select(n => new Point3d(n.X, n.Y, n.Z)))));
                    if (cloud.ContainsColors)
                        element.Add(new XElement("colors", string.Join(" ", cloud.GetColors().Select(ColorText))));
                    if (cloud.ContainsPointValues)
                        element.Add(new XElement("values", string.Join(" ", cloud.GetPointValues().Select(Text))));
                    break;
                case Mesh mesh:
                    element.SetAttributeValue("kind", "Mesh");
                    element.Add(new XElement("v", Text(MeshVertices(mesh))));
                    element.Add(new XElement("f", string.Join(" ", MeshFaces(mesh).Select(f => string.Join(",", f)))));
                    break;
                default:
                    element.SetAttributeValue("kind", geometry.GetType().Name);
                    element.Value = geometry.ToString();
                    break;
            }
            return element;
        }

        static void Read3dm(RhinoDoc doc, string path)
        {
            var model = XElement.Load(path);
            if (model.Name != "model")
                throw new FormatException("not a stand-in 3dm file");
            var settings = model.Element("settings");
            if (settings != null)
            {
                ReadProperties(settings, doc);
                if (double.TryParse((string)settings.Attribute("LinetypeScale"), NumberStyles.Float, Invariant, out var scale))
                    doc.Linetypes.LinetypeScale = scale;
            }
            ReadUserStrings(model, doc.SetUserString);

            doc.Layers.Items.Clear();
            doc.Linetypes.Items.Clear();
            ReadComponents(model, "layers", "layer", doc.Layers, () => new Layer());
            ReadComponents(model, "linetypes", "linetype", doc.Linetypes, () => new Linetype());
            ReadComponents(model, "materials", "material", doc.Materials, () => new Material());
            ReadComponents(model, "groups", "group", doc.Groups, () => new Group());
            var definitions = ReadComponents(model, "instanceDefinitions", "instanceDefinition", doc.InstanceDefinitions, () => new InstanceDefinition());
            if (doc.Layers.Count == 0)
                doc.Layers.AddItem(new Layer { Name = "Default" });
            var current = (int?)settings?.Attribute("CurrentLayerIndex") ?? 0;
            if (!doc.Layers.SetCurrentLayerIndex(current, true))
                doc.Layers.SetCurrentLayerIndex(0, true);

            // Definitions first, all of them, so that nested instances find theirs.
            foreach (var (definition, element) in definitions)
            {
                foreach (var item in element.Elements("object"))
                {
                    var attributes = ReadAttributes(item.Element("attributes"));
                    var geometry = item.Element("geometry");
                    var obj = (string)geometry.Attribute("kind") == "Instance"
                        ? doc.Objects.AddDefinitionInstance(doc.InstanceDefinitions[(int)geometry.Attribute("definition")], ParseTransform(geometry.Value), attributes)
                        : ParseGeometry(geometry) is GeometryBase g ? doc.Objects.AddDefinitionObject(g, attributes) : null;
                    if (obj != null)
                        definition.Objects.Add(obj);
                }
            }
            foreach (var item in model.Element("objects")?.Elements("object") ?? Enumerable.Empty<XElement>())
            {
                var attributes = ReadAttributes(item.Element("attributes"));
                var geometry = item.Element("geometry");
                if ((string)geometry.Attribute("kind") == "Instance")
                    doc.Objects.AddInstanceObject((int)geometry.Attribute("definition"), ParseTransform(geometry.Value), attributes);
                else if (ParseGeometry(geometry) is GeometryBase g)
                    doc.Objects.Add(g, attributes);
            }
        }

        static List<(T, XElement)> ReadComponents<T>(XElement model, string table, string name, DocObjects.Tables.CommonComponentTable<T> target, Func<T> create) where T : ModelComponent
        {
            var result = new List<(T, XElement)>();
            foreach (var element in model.Element(table)?.Elements(name) ?? Enumerable.Empty<XElement>())
            {
                var component = create();
                ReadProperties(element, component);
                ReadUserStrings(element, component.SetUserString);
                target.AddItem(component);
                component.IsDeleted = (bool?)element.Attribute("IsDeleted") ?? false;
                result.Add((component, element));
            }
            return result;
        }

        static ObjectAttributes ReadAttributes(XElement element)
        {
            var attributes = new ObjectAttributes();
            if (element is null)
                return attributes;
            ReadProperties(element, attributes);
            foreach (var group in ((string)element.Attribute("Groups") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                attributes.AddToGroup(int.Parse(group, Invariant));
            ReadUserStrings(element, attributes.SetUserString);
            return attributes;
        }

        static void ReadUserStrings(XElement element, Func<string, string, bool> set)
        {
            foreach (var item in element.Element("userStrings")?.Elements("string") ?? Enumerable.Empty<XElement>())
                set((string)item.Attribute("key"), (string)item.Attribute("value"));
        }

        static GeometryBase ParseGeometry(XElement element)
        {
            var kind = (string)element.Attribute("kind");
            switch (kind)
            {
                case "Point":
                    return new Point(ParsePoints(element.Value).First());
                case "NurbsCurve":
                    return new NurbsCurve((int)element.Attribute("degree"), ParsePoints(element.Value));
                case "Curve":
                    return Curve.TryParse(element.Value, out var curve) ? curve : null;
                case "Brep":
                    var loops = element.Elements("loop").Select(ParseGeometry).OfType<Curve>().ToList();
                    // A brep comes back only as the first planar brep built from its saved loops,
                    // unlike Rhino's 3dm, which restores the brep itself, including non-planar
                    // faces.
                    return Brep.CreatePlanarBreps(loops, RhinoMath.SqrtEpsilon)?.FirstOrDefault();
                case "PointCloud":
                    var cloud = new PointCloud(ParsePoints((string)element.Element("points") ?? string.Empty));
                    var normals = ParsePoints((string)element.Element("normals") ?? string.Empty).ToList();
                    var colors = ((string)element.Element("colors") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParseColor).ToList();
                    var values = Numbers((string)element.Element("values")).ToList();
                    for (int i = 0; i < cloud.Count; i++)
                    {
                        if (i < normals.Count) cloud[i].Normal = new Vector3d(normals[i].X, normals[i].Y, normals[i].Z);
                        if (i < colors.Count) cloud[i].Color = colors[i];
                        if (i < values.Count) cloud[i].PointValue = values[i];
                    }
                    return cloud;
                case "Mesh":
                    var faces = ((string)element.Element("f") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .Select(f => f.Split(',').Select(i => int.Parse(i, Invariant)).ToArray());
                    return MakeMesh(ParsePoints((string)element.Element("v") ?? string.Empty).ToList(), faces);
            }
            return ParseByType(kind, element.Value);
        }

        static IEnumerable<double> Numbers(string text) =>
            (text ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, NumberStyles.Float, Invariant));

        // Other geometry comes back through the geometry stand-in's own static TryParse or Parse.
        static GeometryBase ParseByType(string kind, string text)
        {
            var type = typeof(GeometryBase).Assembly.GetType("Rhino.Geometry." + kind);
            if (type is null)
                return null;
            var tryParse = type.GetMethod("TryParse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string), type.MakeByRefType() }, null);
            if (tryParse != null)
            {
                var args = new object[] { text, null };
                return (bool)tryParse.Invoke(null, args) ? args[1] as GeometryBase : null;
            }
            var parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            try
            {
                return parse?.Invoke(null, new object[] { text }) as GeometryBase;
            }
            catch (TargetInvocationException)
            {
                return null;
            }
        }
        #endregion

        #region properties
        // Every public read-write property of a plain type becomes an XML attribute.
        static XElement WriteProperties(XElement element, object source)
        {
            foreach (var property in PlainProperties(source.GetType()))
            {
                var value = property.GetValue(source);
                if (value != null)
                    element.SetAttributeValue(property.Name, ValueText(value));
            }
            return element;
        }

        static void ReadProperties(XElement element, object target)
        {
            foreach (var property in PlainProperties(target.GetType()))
            {
                var text = (string)element.Attribute(property.Name);
                if (text != null)
                    property.SetValue(target, ParseValue(property.PropertyType, text));
            }
        }

        static IEnumerable<PropertyInfo> PlainProperties(Type type) =>
            type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetSetMethod() != null && x.GetIndexParameters().Length == 0 && IsPlain(x.PropertyType));

        static bool IsPlain(Type type) =>
            type == typeof(string) || type == typeof(bool) || type == typeof(int) || type == typeof(double) ||
            type == typeof(Guid) || type == typeof(Color) || type.IsEnum;

        static string ValueText(object value)
        {
            switch (value)
            {
                case Color color: return ColorText(color);
                case double d: return Text(d);
                case IFormattable f: return f.ToString(null, Invariant);
                default: return value.ToString();
            }
        }

        static object ParseValue(Type type, string text)
        {
            if (type == typeof(string)) return text;
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(int)) return int.Parse(text, Invariant);
            if (type == typeof(double)) return double.Parse(text, NumberStyles.Float, Invariant);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(Color)) return ParseColor(text);
            return Enum.Parse(type, text);
        }
        #endregion

        #region text forms
        static string Text(double value) => value.ToString("R", Invariant);

        // A colour as #AARRGGBB.
        static string ColorText(Color color) => "#" + color.ToArgb().ToString("X8", Invariant);

        static Color ParseColor(string text) => Color.FromArgb(int.Parse(text.TrimStart('#'), NumberStyles.HexNumber, Invariant));

        static string Text(Point3d point) => $"{Text(point.X)},{Text(point.Y)},{Text(point.Z)}";

        static string Text(IEnumerable<Point3d> points) => string.Join(" ", points.Select(Text));

        static IEnumerable<Point3d> ParsePoints(string text) =>
            text.Split(new[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(p =>
            {
                var c = p.Split(',').Select(x => double.Parse(x, NumberStyles.Float, Invariant)).ToArray();
                return new Point3d(c[0], c[1], c[2]);
            });

        static string TransformText(Transform xform) =>
            string.Join(" ", Enumerable.Range(0, 16).Select(i => Text(xform[i / 4, i % 4])));

        static Transform ParseTransform(string text)
        {
            var values = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => double.Parse(x, NumberStyles.Float, Invariant)).ToArray();
            var xform = Transform.Identity;
            for (int i = 0; i < 16; i++)
                xform[i / 4, i % 4] = values[i];
            return xform;
        }
        #endregion

        #region meshes
        static IEnumerable<Point3d> MeshVertices(Mesh mesh)
        {
            for (int i = 0; i < mesh.Vertices.Count; i++)
            {
                var v = mesh.Vertices[i];
                yield return new Point3d(v.X, v.Y, v.Z);
            }
        }

        static IEnumerable<int[]> MeshFaces(Mesh mesh)
        {
            for (int i = 0; i < mesh.Faces.Count; i++)
            {
                var f = mesh.Faces[i];
                yield return f.IsQuad ? new[] { f.A, f.B, f.C, f.D } : new[] { f.A, f.B, f.C };
            }
        }

        static Mesh MakeMesh(IList<Point3d> vertices, IEnumerable<int[]> faces)
        {
            var mesh = new Mesh();
            foreach (var v in vertices)
                mesh.Vertices.Add(v.X, v.Y, v.Z);
            foreach (var f in faces)
            {
                if (f.Length == 3)
                    mesh.Faces.AddFace(f[0], f[1], f[2]);
                else if (f.Length == 4)
                    mesh.Faces.AddFace(f[0], f[1], f[2], f[3]);
            }
            return mesh;
        }

        // Triangles of the meshes of the model, with instances placed.
        static IEnumerable<Point3d[]> Triangles(GeometryBase geometry)
        {
            if (!(geometry is Mesh mesh))
                yield break;
            var v = MeshVertices(mesh).ToArray();
            foreach (var f in MeshFaces(mesh))
            {
                yield return new[] { v[f[0]], v[f[1]], v[f[2]] };
                if (f.Length == 4)
                    yield return new[] { v[f[0]], v[f[2]], v[f[3]] };
            }
        }
        #endregion

        #region model pieces
        // Each live model object's geometry, instances exploded and placed, with its layer and name.
        static IEnumerable<(GeometryBase Geometry, ObjectAttributes Attributes)> Pieces(RhinoDoc doc, bool selectedOnly)
        {
            foreach (var obj in doc.Objects)
            {
                if (selectedOnly && obj.IsSelected(false) == 0)
                    continue;
                foreach (var piece in Pieces(obj, Transform.Identity, obj.Attributes))
                    yield return piece;
            }
        }

        static IEnumerable<(GeometryBase, ObjectAttributes)> Pieces(RhinoObject obj, Transform xform, ObjectAttributes attributes)
        {
            if (obj is InstanceObject instance)
            {
                foreach (var item in instance.InstanceDefinition.GetObjects())
                    foreach (var piece in Pieces(item, xform * instance.InstanceXform, attributes))
                        yield return piece;
                yield break;
            }
            if (obj.Geometry is null)
                yield break;
            var geometry = obj.Geometry.Duplicate();
            geometry.Transform(xform);
            yield return (geometry, attributes);
        }

        static IEnumerable<Point3d> CurvePoints(Curve curve)
        {
            if (curve.TryGetPolyline(out var polyline))
                return polyline;
            var domain = curve.Domain;
            return Enumerable.Range(0, CurveSamples + 1).Select(i => curve.PointAt(domain.T0 + (domain.T1 - domain.T0) * i / CurveSamples));
        }
        #endregion

        #region obj
        public static bool WriteObj(RhinoDoc doc, string path, FileObjWriteOptions options) =>
            Save(path, p => File.WriteAllText(p, ObjText(doc, options)));

        static string ObjText(RhinoDoc doc, FileObjWriteOptions options)
        {
            // Only EolType, ExportGroupNameLayerNames, ExportObjectNames, PolylineType and
            // WriteSelectedObjectsOnly change the output in this stub; options such as NgonMode,
            // SubDMeshType, ExportVcs, TrimCurveType or UseDisplayColorForMaterial are ignored
            // here, unlike Rhino's OBJ writer.
            var eol = options?.EolType == FileObjWriteOptions.AsciiEol.Crlf ? "\r\n" : options?.EolType == FileObjWriteOptions.AsciiEol.Lf ? "\n" : Environment.NewLine;
            var layerNames = options is null || options.ExportGroupNameLayerNames == FileObjWriteOptions.ObjGroupNames.ExportLayerNames;
            var objectNames = options is null || options.ExportObjectNames != FileObjWriteOptions.ObjObjectNames.DoNotExport;
            var segments = options?.PolylineType == FileObjWriteOptions.PolylineExportType.Segments;
            var selectedOnly = options?.WriteOptions?.WriteSelectedObjectsOnly ?? false;

            var text = new StringBuilder();
            void Line(string line) => text.Append(line).Append(eol);
            var count = 0;
            int Vertex(Point3d p)
            {
                Line($"v {Text(p.X)} {Text(p.Y)} {Text(p.Z)}");
                return ++count;
            }

            Line($"# OBJ written by the IOComponents stand-in host: {doc}");
            foreach (var (geometry, attributes) in Pieces(doc, selectedOnly))
            {
                var layerPath = doc.Layers[attributes.LayerIndex]?.FullPath;
                // One g line per object keeps each object's faces apart on reading.
                if (layerNames && layerPath != null)
                    Line($"g {layerPath}");
                if (objectNames && !string.IsNullOrEmpty(attributes.Name))
                    Line($"o {attributes.Name}");
                switch (geometry)
                {
                    case Point point:
                        Line($"p {Vertex(point.Location)}");
                        break;
                    case PointCloud cloud:
                        var cloudIndices = cloud.GetPoints().Select(Vertex).ToList();
                        Line("p " + string.Join(" ", cloudIndices));
                        break;
                    case Curve curve:
                        var indices = CurvePoints(curve).Select(Vertex).ToList();
                        if (segments)
                            for (int i = 1; i < indices.Count; i++)
                                Line($"l {indices[i - 1]} {indices[i]}");
                        else
                            Line("l " + string.Join(" ", indices));
                        break;
                    case Mesh mesh:
                        var first = count + 1;
                        foreach (var v in MeshVertices(mesh))
                            Vertex(v);
                        foreach (var f in MeshFaces(mesh))
                            Line("f " + string.Join(" ", f.Select(i => i + first)));
                        break;
                    // Rhino's OBJ writer meshes brep faces; this stub writes each face's loop
                    // curves instead, as one f polygon for a face without holes and as separate l
                    // lines where a face has holes.
                    case Brep brep:
                        // A face without holes is one polygon; the loops of a face with holes are lines.
                        foreach (var face in brep.Faces)
                        {
                            var holes = face.Loops.Count > 1;
                            foreach (var loop in face.Loops)
                            {
                                var loopPoints = CurvePoints(loop.To3dCurve()).ToList();
                                if (!holes && loopPoints.Count > 3)
                                    loopPoints.RemoveAt(loopPoints.Count - 1);
                                var loopIndices = loopPoints.Select(Vertex).ToList();
                                Line((holes ? "l " : "f ") + string.Join(" ", loopIndices));
                            }
                        }
                        break;
                    default:
                        Line($"# {geometry.GetType().Name}: {geometry}");
                        break;
                }
            }
            return text.ToString();
        }

        // A p line of one point becomes a point, of more a point cloud; l lines that follow on
        // from each other one curve; the f lines of one g/o block one mesh.
        static void ReadObj(RhinoDoc doc, IEnumerable<string> lines)
        {
            var vertices = new List<Point3d>();
            var faces = new List<int[]>();
            var chain = new List<int>();
            var attributes = new ObjectAttributes { LayerIndex = doc.Layers.CurrentLayerIndex };

            int Index(string token)
            {
                var i = int.Parse(token.Split('/')[0], Invariant);
                return i < 0 ? vertices.Count + i : i - 1;
            }
            void FlushMesh()
            {
                if (faces.Count == 0)
                    return;
                var used = faces.SelectMany(f => f).Distinct().OrderBy(i => i).ToList();
                var map = used.Select((v, i) => (v, i)).ToDictionary(x => x.v, x => x.i);
                doc.Objects.AddMesh(MakeMesh(used.Select(i => vertices[i]).ToList(), faces.Select(f => f.Select(i => map[i]).ToArray())), attributes);
                faces.Clear();
            }
            void FlushCurve()
            {
                var points = chain.Select(i => vertices[i]).ToList();
                if (points.Count == 2)
                    doc.Objects.AddLine(new Line(points[0], points[1]), attributes);
                else if (points.Count > 2)
                    doc.Objects.AddPolyline(points, attributes);
                chain.Clear();
            }

            foreach (var raw in lines)
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;
                var tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var rest = line.Substring(tokens[0].Length).Trim();
                if (tokens[0] != "l" && tokens[0] != "v")
                    FlushCurve();
                switch (tokens[0])
                {
                    case "v":
                        vertices.Add(new Point3d(
                            double.Parse(tokens[1], NumberStyles.Float, Invariant),
                            double.Parse(tokens[2], NumberStyles.Float, Invariant),
                            tokens.Length > 3 ? double.Parse(tokens[3], NumberStyles.Float, Invariant) : 0.0));
                        break;
                    case "p":
                        var cloud = tokens.Skip(1).Select(t => vertices[Index(t)]).ToList();
                        if (cloud.Count == 1)
                            doc.Objects.AddPoint(cloud[0], attributes);
                        else if (cloud.Count > 1)
                            doc.Objects.AddPointCloud(cloud, attributes);
                        break;
                    case "l":
                        var indices = tokens.Skip(1).Select(Index).ToList();
                        if (chain.Count > 0 && chain[chain.Count - 1] != indices[0])
                            FlushCurve();
                        chain.AddRange(chain.Count > 0 ? indices.Skip(1) : indices);
                        break;
                    case "f":
                        // A polygon of more than four corners becomes a fan of triangles.
                        var face = tokens.Skip(1).Select(Index).ToArray();
                        if (face.Length == 3 || face.Length == 4)
                            faces.Add(face);
                        else
                            for (int i = 2; i < face.Length; i++)
                                faces.Add(new[] { face[0], face[i - 1], face[i] });
                        break;
                    case "g":
                        FlushMesh();
                        attributes = attributes.Duplicate();
                        attributes.LayerIndex = LayerByPath(doc, rest);
                        break;
                    case "o":
                        FlushMesh();
                        attributes = attributes.Duplicate();
                        attributes.Name = rest;
                        break;
                }
            }
            FlushCurve();
            FlushMesh();
        }

        // Finds or makes the layer at a full path such as "Parent::Child".
        static int LayerByPath(RhinoDoc doc, string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return doc.Layers.CurrentLayerIndex;
            var parent = Guid.Empty;
            var index = -1;
            foreach (var name in path.Split(new[] { Layer.PathSeparator }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()))
            {
                var layer = doc.Layers.FirstOrDefault(x => !x.IsDeleted && x.ParentLayerId == parent && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                index = layer?.Index ?? doc.Layers.Add(new Layer { Name = name, ParentLayerId = parent });
                if (index < 0)
                    return doc.Layers.CurrentLayerIndex;
                parent = doc.Layers[index].Id;
            }
            return index;
        }
        #endregion

        #region stl
        /// <summary>
        /// Rhino meshes breps, surfaces and other objects for STL export; this stub writes
        /// triangles only from Mesh geometry, with instances exploded and each quad split along its
        /// A–C diagonal, so every other object is left out of the file.
        /// </summary>
        static bool WriteStl(RhinoDoc doc, string path, bool binary)
        {
            var triangles = Pieces(doc, false).SelectMany(x => Triangles(x.Geometry)).ToList();
            return Save(path, p =>
            {
                if (binary)
                {
                    using (var writer = new BinaryWriter(File.Create(p)))
                    {
                        writer.Write(new byte[80]);
                        writer.Write((uint)triangles.Count);
                        foreach (var t in triangles)
                        {
                            var n = Normal(t);
                            foreach (var v in new[] { new Point3d(n.X, n.Y, n.Z) }.Concat(t))
                            {
                                writer.Write((float)v.X);
                                writer.Write((float)v.Y);
                                writer.Write((float)v.Z);
                            }
                            writer.Write((ushort)0);
                        }
                    }
                    return;
                }
                var text = new StringBuilder();
                text.AppendLine($"solid {doc}");
                foreach (var t in triangles)
                {
                    var n = Normal(t);
                    text.AppendLine($"facet normal {Text(n.X)} {Text(n.Y)} {Text(n.Z)}");
                    text.AppendLine("outer loop");
                    foreach (var v in t)
                        text.AppendLine($"vertex {Text(v.X)} {Text(v.Y)} {Text(v.Z)}");
                    text.AppendLine("endloop");
                    text.AppendLine("endfacet");
                }
                text.AppendLine($"endsolid {doc}");
                File.WriteAllText(p, text.ToString());
            });
        }

        static Vector3d Normal(Point3d[] t)
        {
            var n = Vector3d.CrossProduct(t[1] - t[0], t[2] - t[0]);
            n.Unitize();
            return n;
        }

        // All triangles of the file become one mesh.
        static void ReadStl(RhinoDoc doc, string path)
        {
            var bytes = File.ReadAllBytes(path);
            var vertices = new List<Point3d>();
            var isBinary = bytes.Length >= 84 && 84 + 50 * (long)BitConverter.ToUInt32(bytes, 80) == bytes.Length;
            if (isBinary)
            {
                var count = BitConverter.ToUInt32(bytes, 80);
                for (int i = 0; i < count; i++)
                    for (int k = 1; k <= 3; k++)
                    {
                        var at = 84 + i * 50 + k * 12;
                        vertices.Add(new Point3d(BitConverter.ToSingle(bytes, at), BitConverter.ToSingle(bytes, at + 4), BitConverter.ToSingle(bytes, at + 8)));
                    }
            }
            else
            {
                foreach (var line in File.ReadAllLines(path).Select(x => x.Trim()).Where(x => x.StartsWith("vertex ")))
                {
                    var c = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(x => double.Parse(x, NumberStyles.Float, Invariant)).ToArray();
                    vertices.Add(new Point3d(c[0], c[1], c[2]));
                }
            }
            if (vertices.Count >= 3)
                doc.Objects.AddMesh(MakeMesh(vertices, Enumerable.Range(0, vertices.Count / 3).Select(i => new[] { 3 * i, 3 * i + 1, 3 * i + 2 })));
        }
        #endregion

        #region plain text
        // A header naming the format and its options, then the OBJ lines of the model.
        static bool WriteText(RhinoDoc doc, string path, ArchivableDictionary options)
        {
            var text = new StringBuilder();
            text.AppendLine($"# {Path.GetExtension(path).TrimStart('.').ToUpperInvariant()} {TextMark}");
            foreach (var option in options ?? Enumerable.Empty<KeyValuePair<string, object>>())
                text.AppendLine($"# option {option.Key} = {option.Value}");
            text.Append(ObjText(doc, null));
            return Save(path, p => File.WriteAllText(p, text.ToString()));
        }
        #endregion
    }
}
