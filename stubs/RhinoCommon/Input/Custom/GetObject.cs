// Stand-in for the CAD host's command line (Rhino.Input.Custom.GetObject): objects of the active
// document picked by typing their ids, or "#N" for the Nth object of the document (one or more on
// a line); objects already selected are taken at once when preselection is on. An object the
// filters refuse is named and skipped.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.Input.Custom
{
    public delegate bool GetObjectGeometryFilter(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex);

    public partial class GetObject : GetBaseClass
    {
        readonly List<ObjRef> picked = new List<ObjRef>();
        GetObjectGeometryFilter customFilter;
        bool preSelect = true, ignoreUnacceptablePreselected = true;

        /// <summary>The kinds of object that can be picked; None means any.</summary>
        public ObjectType GeometryFilter { get; set; }
        public bool SubObjectSelect { get; set; } = true;
        public bool ReferenceObjectSelect { get; set; } = true;

        public void EnablePreSelect(bool enable, bool ignoreUnacceptablePreselectedObjects)
        {
            preSelect = enable;
            ignoreUnacceptablePreselected = ignoreUnacceptablePreselectedObjects;
        }

        public void SetCustomGeometryFilter(GetObjectGeometryFilter filter) => customFilter = filter;

        public ObjRef[] Objects() => picked.ToArray();

        public GetResult Get() => GetMultiple(1, 1);

        /// <summary>
        /// Picks at least <paramref name="minimumNumber"/> objects and at most
        /// <paramref name="maximumNumber"/> (0 or less: no limit). Enter ends the picking.
        /// </summary>
        public GetResult GetMultiple(int minimumNumber, int maximumNumber)
        {
            picked.Clear();
            var document = RhinoDoc.ActiveDoc;
            var enough = Math.Max(minimumNumber, 1);
            if (preSelect && document != null)
            {
                var selected = document.Objects.Where(o => o.IsSelected(false) > 0).ToList();
                var acceptable = selected.Where(Accepts).ToList();
                if (acceptable.Count > 0 && (ignoreUnacceptablePreselected || acceptable.Count == selected.Count))
                {
                    picked.AddRange(acceptable.Take(maximumNumber > 0 ? maximumNumber : int.MaxValue).Select(o => new ObjRef(o)));
                    if (picked.Count >= enough) return GetResult.Object;
                }
            }

            return Ask(text =>
            {
                foreach (var word in text.Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var obj = Guid.TryParse(word, out var id) ? document?.Objects.FindId(id)
                        : word.StartsWith("#") && int.TryParse(word.Substring(1), out var n) && n >= 1 ? document?.Objects.Skip(n - 1).FirstOrDefault() : null;
                    if (obj is null) CommandLine.Message($"No object \"{word}\" in the document.");
                    else if (picked.Any(r => r.ObjectId == obj.Id)) CommandLine.Message($"{obj} is already picked.");
                    else if (!Accepts(obj)) CommandLine.Message($"{obj} cannot be picked here.");
                    else
                    {
                        obj.Select(true);
                        picked.Add(new ObjRef(obj));
                        if (maximumNumber > 0 && picked.Count >= maximumNumber) return GetResult.Object;
                    }
                }
                return null;
            }, () =>
            {
                if (picked.Count >= enough) return GetResult.Object;
                if (picked.Count == 0) return Enter();
                CommandLine.Message($"Pick at least {enough} objects ({picked.Count} picked).");
                return null;
            });
        }

        bool Accepts(RhinoObject obj)
        {
            if (obj.IsDeleted || obj.IsInstanceDefinitionGeometry) return false;
            if (GeometryFilter != ObjectType.None && (GeometryFilter & obj.ObjectType) == 0) return false;
            return customFilter?.Invoke(obj, obj.Geometry, ComponentIndex.Unset) ?? true;
        }
    }
}
