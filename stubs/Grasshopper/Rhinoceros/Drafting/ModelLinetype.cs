// Stand-in for the node editor's model content: ModelLinetype, a document linetype (the Drafting slice adds its segments).
using System;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Drafting
{
    /// <summary>A linetype, by name; Continuous is the document's built-in solid line.</summary>
    public partial class ModelLinetype : ModelContent
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelLinetype((Attributes)Copy());
        }

        public ModelLinetype() : base(new Attributes()) { }
        protected ModelLinetype(Attributes attributes) : base(attributes) { }

        public static ModelLinetype Continuous => new ModelLinetype(new Attributes { Name = "Continuous" });

        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public bool IsContinuous => string.Equals(Name.ToString(), "Continuous", StringComparison.OrdinalIgnoreCase);

        public static explicit operator ModelLinetype(Linetype linetype)
        {
            if (linetype is null) return null;
            var attributes = new Attributes();
            attributes.From(linetype);
            return new ModelLinetype(attributes);
        }

        /// <summary>A name: the document's linetype of that name, or a new one.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case Linetype linetype: return ((ModelLinetype)linetype).Content;
                case string text when !string.IsNullOrWhiteSpace(text):
                    var found = ActiveDoc?.Linetypes.FindName(text.Trim());
                    return found != null ? ((ModelLinetype)found).Content : new Attributes { Name = text.Trim() };
                default: return null;
            }
        }

        /// <summary>The index of this linetype in a document, added when missing; -1 for Continuous.</summary>
        public int ToLinetypeIndex(RhinoDoc doc)
        {
            if (IsContinuous || Name.IsEmpty) return -1;
            var index = doc.Linetypes.Find(Name.ToString());
            return index >= 0 ? index : doc.Linetypes.Add(new Linetype { Name = Name.ToString() });
        }

        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var index = ToLinetypeIndex(doc);
            obj_guid = doc.Linetypes[index]?.Id ?? Guid.Empty;
            return index >= 0 || IsContinuous;
        }
    }
}
