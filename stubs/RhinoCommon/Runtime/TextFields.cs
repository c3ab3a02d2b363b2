// Stand-in for the CAD host's SDK: evaluation of the text fields of annotation text (Rhino.Runtime.TextFields).
// A field is written %<Function("argument",...)>%; the functions evaluated here are those that read user text,
// object names and layers, document values and block values; any other field, and all other text, stays as written.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Rhino.DocObjects;

namespace Rhino.Runtime
{
    public static partial class TextFields
    {
        static readonly Regex Field = new Regex(@"%<\s*(\w+)\s*(?:\((.*?)\))?\s*>%");
        static readonly Regex Argument = new Regex("\"([^\"]*)\"");

        /// <summary>The text with each field the document answers replaced by its value; false where a field stays unevaluated.</summary>
        public static bool TryFormat(string text, RhinoDoc doc, out string result)
        {
            var ok = true;
            result = Field.Replace(text ?? string.Empty, match =>
            {
                var args = Argument.Matches(match.Groups[2].Value).Cast<Match>().Select(x => x.Groups[1].Value).ToArray();
                var value = doc is null ? null : Evaluate(match.Groups[1].Value, args, doc);
                ok &= value != null;
                return value ?? match.Value;
            });
            return ok;
        }

        static string Arg(string[] args, int index) => index < args.Length ? args[index] : null;

        static RhinoObject Object(RhinoDoc doc, string id) => Guid.TryParse(id, out var guid) ? doc.Objects.FindId(guid) : null;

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
                    var culture = Arg(args, 1) is string name ? CultureInfo.GetCultureInfo(name) : CultureInfo.InvariantCulture;
                    return DateTime.Now.ToString(Arg(args, 0), culture);
                default: return null;
            }
        }
    }
}
