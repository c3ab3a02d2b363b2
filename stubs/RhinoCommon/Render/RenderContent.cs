// Stand-in for the CAD host's SDK: render content (materials, environments, textures) as trees of
// named fields and child slots, read from .rmtl/.renv/.rtex files written as plain XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Rhino.Display;
using Rhino.Geometry;

namespace Rhino.Render
{
    public enum TextureProjectionMode { MappingChannel = 0, WcsBox = 4 }

    public static partial class ContentUuids
    {
        public static Guid BasicMaterialType { get; } = new Guid("ba51ce00-ba51-ce00-ba51-ceba51ce0000");
        public static Guid PictureMaterialType { get; } = new Guid("5a8d7b9b-cdc9-49de-8c16-2ef64fb097ab");
        public static Guid BasicEnvironmentType { get; } = new Guid("ba51ce00-ba51-ce00-ba51-ceba51ce0001");
        public static Guid BitmapTextureType { get; } = new Guid("57e0ed08-1907-4529-b01b-0c4a2d1e0b00");
    }

    public static partial class RenderContentType
    {
        static readonly Dictionary<Guid, Func<RenderContent>> kinds = new Dictionary<Guid, Func<RenderContent>>
        {
            [ContentUuids.BasicMaterialType] = () => new RenderMaterial { TypeName = "Basic Material" },
            [ContentUuids.PictureMaterialType] = () => new RenderMaterial { TypeName = "Picture Material" },
            [ContentUuids.BasicEnvironmentType] = () => new RenderEnvironment { TypeName = "Basic Environment" },
            [ContentUuids.BitmapTextureType] = () => new RenderTexture { TypeName = "Bitmap Texture" },
        };

        /// <summary>A new content of the type; null for a type the stand-in does not know.</summary>
        public static RenderContent NewContentFromTypeId(Guid typeId)
            => kinds.TryGetValue(typeId, out var create) ? create() : null;
    }

    public partial class RenderContentEventArgs : EventArgs
    {
        internal RenderContentEventArgs(RhinoDoc document, RenderContent content) { Document = document; Content = content; }
        public RhinoDoc Document { get; }
        public RenderContent Content { get; }
    }

    public partial class RenderContentChangedEventArgs : RenderContentEventArgs
    {
        internal RenderContentChangedEventArgs(RhinoDoc document, RenderContent content, RenderContent oldContent) : base(document, content) { OldContent = oldContent; }
        public RenderContent OldContent { get; }
    }

    /// <summary>A content's fields by name: colours (Color4f), text, numbers, booleans and vectors.</summary>
    public sealed partial class FieldDictionary
    {
        readonly Dictionary<string, object> fields = new Dictionary<string, object>();
        readonly RenderContent owner;

        internal FieldDictionary(RenderContent owner) { this.owner = owner; }

        public void Set(string key, object value)
        {
            var old = owner.DocumentOwner is null ? null : owner.TopLevelParent.MakeCopy();
            fields[key] = value;
            owner.TopLevelParent.OnChanged(old);
        }

        public bool TryGetValue<T>(string key, out T value)
        {
            var ok = fields.TryGetValue(key, out var v) && v is T;
            value = ok ? (T)v : default;
            return ok;
        }

        internal void CopyTo(FieldDictionary other) { foreach (var f in fields) other.fields[f.Key] = f.Value; }
    }

    /// <summary>A piece of render content: its kind, name, fields, and children each in a named slot.</summary>
    public abstract partial class RenderContent : IDisposable
    {
        readonly List<RenderContent> children = new List<RenderContent>();

        protected RenderContent() { Fields = new FieldDictionary(this); }

        static RenderContent() { RhinoDoc.MaterialTableEvent += RenderMaterialTable.OnMaterialTableEvent; }

        /// <summary>The element name of the kind in a content file: material, environment or texture.</summary>
        internal abstract string Kind { get; }

        public Guid Id { get; set; } = Guid.NewGuid();
        public string TypeName { get; internal set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        /// <summary>Tags separated by semicolons.</summary>
        public string Tags { get; set; }
        public FieldDictionary Fields { get; }

        public RenderContent Parent { get; private set; }
        public string ChildSlotName { get; private set; }
        public RenderContent TopLevelParent => Parent?.TopLevelParent ?? this;
        public RenderContent FirstChild => children.FirstOrDefault();
        public RenderContent NextSibling => Parent?.children.ElementAtOrDefault(Parent.children.IndexOf(this) + 1);

        /// <summary>The document whose table holds this content (or its top-level parent); null for free content.</summary>
        public RhinoDoc DocumentOwner { get => Parent?.DocumentOwner ?? document; internal set => document = value; }
        RhinoDoc document;

        /// <summary>Content of a linked or worksession model; the stand-in document links none.</summary>
        public bool IsReference() => false;

        /// <summary>Puts the content in the slot, in place of the child there; null empties the slot.</summary>
        public bool SetChild(RenderContent child, string childSlotName)
        {
            var old = DocumentOwner is null ? null : TopLevelParent.MakeCopy();
            var index = children.FindIndex(x => x.ChildSlotName == childSlotName);
            if (index >= 0) { children[index].Parent = null; children.RemoveAt(index); }
            if (child != null)
            {
                child.Parent?.children.Remove(child);
                child.Parent = this;
                child.ChildSlotName = childSlotName;
                children.Insert(index >= 0 ? index : children.Count, child);
            }
            TopLevelParent.OnChanged(old);
            return true;
        }

        /// <summary>A deep copy with the same id, outside any document.</summary>
        public RenderContent MakeCopy()
        {
            var copy = (RenderContent)Activator.CreateInstance(GetType(), true);
            copy.Id = Id; copy.TypeName = TypeName; copy.Name = Name; copy.Notes = Notes; copy.Tags = Tags;
            Fields.CopyTo(copy.Fields);
            foreach (var child in children) copy.SetChild(child.MakeCopy(), child.ChildSlotName);
            return copy;
        }

        public void Dispose() { }

        public override string ToString() => string.IsNullOrEmpty(Name) ? TypeName ?? Kind : $"{TypeName ?? Kind} '{Name}'";

        #region events
        public static event EventHandler<RenderContentEventArgs> ContentAdded;
        public static event EventHandler<RenderContentEventArgs> ContentDeleting;
        public static event EventHandler<RenderContentEventArgs> ContentReplaced;
        public static event EventHandler<RenderContentChangedEventArgs> ContentChanged;

        internal static void RaiseAdded(RhinoDoc doc, RenderContent c) => ContentAdded?.Invoke(c, new RenderContentEventArgs(doc, c));
        internal static void RaiseDeleting(RhinoDoc doc, RenderContent c) => ContentDeleting?.Invoke(c, new RenderContentEventArgs(doc, c));

        /// <summary>Content in a document reports its changes; old is a copy from before the change.</summary>
        internal void OnChanged(RenderContent old)
        {
            if (DocumentOwner is RhinoDoc doc) ContentChanged?.Invoke(this, new RenderContentChangedEventArgs(doc, this, old));
        }
        #endregion

        #region files
        static readonly string[] pictures = { ".bmp", ".jpg", ".jpeg", ".png", ".tif", ".tiff", ".tga", ".hdr", ".exr" };
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Reads a content file: XML whose root element is the kind (material, environment, texture)
        /// with a name attribute, field elements (name, type, text value) and child content elements
        /// with a slot attribute. A picture file gives an unnamed bitmap texture of it. Null on failure.
        /// </summary>
        public static RenderContent LoadFromFile(string filename)
        {
            if (!File.Exists(filename)) return null;
            if (pictures.Contains(Path.GetExtension(filename).ToLowerInvariant()))
            {
                var texture = RenderContentType.NewContentFromTypeId(ContentUuids.BitmapTextureType);
                texture.Fields.Set("filename", filename);
                return texture;
            }
            try { return Read(XDocument.Load(filename).Root); }
            catch (Exception) { return null; }
        }

        static RenderContent Read(XElement element)
        {
            RenderContent content;
            switch (element.Name.LocalName)
            {
                case "material": content = new RenderMaterial(); break;
                case "environment": content = new RenderEnvironment(); break;
                case "texture": content = new RenderTexture(); break;
                default: return null;
            }
            content.Name = (string)element.Attribute("name");
            content.TypeName = (string)element.Attribute("type");
            content.Notes = (string)element.Attribute("notes");
            content.Tags = (string)element.Attribute("tags");
            foreach (var item in element.Elements())
            {
                if (item.Name.LocalName == "field") content.Fields.Set((string)item.Attribute("name"), ReadValue((string)item.Attribute("type"), item.Value));
                else if (Read(item) is RenderContent child) content.SetChild(child, (string)item.Attribute("slot") ?? child.Kind);
                else throw new FormatException($"Unknown element {item.Name}");
            }
            return content;
        }

        static object ReadValue(string type, string text)
        {
            float[] Numbers() => text.Split(',').Select(x => float.Parse(x, Invariant)).ToArray();
            switch (type)
            {
                case "color": var c = Numbers(); return new Color4f(c[0], c[1], c[2], c.Length > 3 ? c[3] : 1f);
                case "vector": var v = Numbers(); return new Vector3d(v[0], v[1], v[2]);
                case "int": return int.Parse(text, Invariant);
                case "double": return double.Parse(text, Invariant);
                case "bool": return bool.Parse(text);
                default: return text;
            }
        }
        #endregion
    }

    public partial class RenderMaterial : RenderContent
    {
        internal override string Kind => "material";
    }

    public partial class RenderEnvironment : RenderContent
    {
        internal override string Kind => "environment";
    }

    public partial class RenderTexture : RenderContent
    {
        internal override string Kind => "texture";
    }
}
