// Stand-in for the node editor's model content: ModelRenderMaterial, a document render material (the Render slice adds its fields).
using System;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros.Render
{
    /// <summary>A render material, by name; Default is the document's default material.</summary>
    public partial class ModelRenderMaterial : ModelContent
    {
        public new partial class Attributes : ModelContent.Attributes
        {
            public override ModelData ToModelData() => new ModelRenderMaterial((Attributes)Copy());
        }

        public ModelRenderMaterial() : base(new Attributes()) { }
        protected ModelRenderMaterial(Attributes attributes) : base(attributes) { }

        public static ModelRenderMaterial Default => new ModelRenderMaterial(new Attributes { Name = "Default" });

        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public bool IsDefault => Name.IsEmpty || string.Equals(Name.ToString(), "Default", StringComparison.OrdinalIgnoreCase);

        public static explicit operator ModelRenderMaterial(Material material)
        {
            if (material is null) return null;
            var attributes = new Attributes();
            attributes.From(material);
            return new ModelRenderMaterial(attributes);
        }

        /// <summary>A name: the document's material of that name, or a new one.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case Material material: return ((ModelRenderMaterial)material).Content;
                case string text when !string.IsNullOrWhiteSpace(text):
                    var doc = ActiveDoc;
                    var index = doc?.Materials.Find(text.Trim(), true) ?? -1;
                    return index >= 0 ? ((ModelRenderMaterial)doc.Materials[index]).Content : new Attributes { Name = text.Trim() };
                default: return null;
            }
        }

        /// <summary>The index of this material in a document, added when missing; -1 for Default.</summary>
        public int ToMaterialIndex(RhinoDoc doc)
        {
            if (IsDefault) return -1;
            var index = doc.Materials.Find(Name.ToString(), true);
            if (index >= 0) return index;
            // The render material baked is a copy of this one under this name, as an environment's is.
            var render = (Rhino.Render.RenderMaterial)RenderMaterial?.MakeCopy();
            if (render != null) render.Name = Name.ToString();
            return doc.Materials.Add(new Material { Name = Name.ToString(), RenderMaterial = render });
        }

        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var index = ToMaterialIndex(doc);
            obj_guid = doc.Materials[index]?.Id ?? Guid.Empty;
            return index >= 0 || IsDefault;
        }
    }
}
