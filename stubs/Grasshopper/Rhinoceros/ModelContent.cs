// Stand-in for the node editor's model content: ModelContent, the base of document content (layers, objects, blocks...).
using System;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;

namespace Grasshopper.Rhinoceros
{
    /// <summary>
    /// Content of a document, identified by id, name and path, with notes, tags and user text.
    /// Its settings are its Attributes; ToAttributes gives an editable copy, and the copy's
    /// ToModelData a new piece of content.
    /// </summary>
    public abstract partial class ModelContent : ModelData, IGH_UserTextHolder, IGH_BakeAwareData
    {
        /// <summary>The settings every kind of content shares; the kinds add their own.</summary>
        public new abstract partial class Attributes : ModelData.Attributes
        {
            public Guid? Id { get; set; }
            public ModelContentName Name { get; set; }
            ModelContent parent;
            string path;
            /// <summary>Setting a parent drops the path set (the name stays), so that the path follows the parent.</summary>
            public ModelContent Parent { get => parent; set { if (Name.IsEmpty && path != null) Name = LastPart(path); parent = value; path = null; } }
            /// <summary>The full path; when unset, the parent's path and the name. Setting a path names the content by its last part.</summary>
            public string Path
            {
                get => path ?? (Name.IsEmpty ? null : parent?.Path is string parentPath ? parentPath + ModelContentName.Separator + Name : Name.ToString());
                set { path = value; if (value != null) Name = LastPart(value); }
            }
            static string LastPart(string path) => path.Substring(path.LastIndexOf(ModelContentName.Separator, StringComparison.Ordinal) is int i && i >= 0 ? i + ModelContentName.Separator.Length : 0);
            public string Notes { get; set; }
            public ModelTags Tags { get; set; }
            public ModelUserText UserText { get; set; }

            public abstract ModelData ToModelData();

            /// <summary>A copy that can be edited without touching this one.</summary>
            public Attributes Copy() => (Attributes)MemberwiseClone();

            /// <summary>Takes the identity and text of a document component.</summary>
            internal void From(ModelComponent component)
            {
                Id = component.Id;
                Name = component.Name;
                UserText = component.UserStringCount > 0 ? new ModelUserText(component.GetUserStrings()) : null;
            }
        }

        /// <summary>The enabler as the content kinds reach it (ModelObject.ModelContentEnabler).</summary>
        public abstract partial class ModelContentEnabler : global::Grasshopper.Rhinoceros.ModelContentEnabler
        {
            ModelContentEnabler() { }
        }

        Attributes values;

        protected ModelContent(Attributes attributes) { values = attributes; }

        /// <summary>The held settings; the kinds read their own fields from here.</summary>
        protected Attributes Content => values;

        public override ModelData.Attributes Attribs => values;

        public Guid? Id => values.Id;
        public ModelContentName Name => values.Name;
        /// <summary>The parent's path; empty for content at the root.</summary>
        public ModelContentName Parent => values.Parent?.Path;
        /// <summary>The full path: the one set (its last part renamed to the name), else the parent's path and the name.</summary>
        public string Path
        {
            get
            {
                var path = values.Path;
                if (path != null)
                {
                    var at = path.LastIndexOf(ModelContentName.Separator, StringComparison.Ordinal);
                    var last = at < 0 ? path : path.Substring(at + ModelContentName.Separator.Length);
                    if (Name.IsEmpty || Name == last) return path;
                    return at < 0 ? Name.ToString() : path.Substring(0, at + ModelContentName.Separator.Length) + Name;
                }
                if (Name.IsEmpty) return null;
                return values.Parent?.Path is string parent ? parent + ModelContentName.Separator + Name : Name.ToString();
            }
        }
        public string Notes => values.Notes;
        public ModelTags Tags => values.Tags;
        public ModelUserText UserText => values.UserText;

        public override IGH_Goo Duplicate() => values.Copy().ToModelData();

        /// <summary>Takes content or attributes of this kind, or what CastFromSource reads.</summary>
        public override bool CastFrom(object source)
        {
            // Geometry goo is kept whole: a block instance's value alone would lose its definition.
            if (source is IGH_Goo goo && !(source is ModelData) && !(source is IGH_GeometricGoo)) source = goo.ScriptVariable();
            if (source is null) return false;
            if (source.GetType() == GetType()) { values = ((ModelContent)source).values; return true; }
            if (source is Attributes attributes && attributes.ToModelData() is ModelContent content && content.GetType() == GetType())
            {
                values = content.values;
                return true;
            }
            var read = CastFromSource(source);
            if (read is null) return false;
            values = read;
            return true;
        }

        /// <summary>The attributes read from a host value or text; null where the kind does not take it.</summary>
        protected virtual Attributes CastFromSource(object source) => null;

        /// <summary>The document a text names content in.</summary>
        protected static RhinoDoc ActiveDoc => RhinoDoc.ActiveDoc;

        /// <summary>Puts the content into a document; the index or id it has there is the kind's own.</summary>
        public virtual bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = Guid.Empty;
            return false;
        }

        public override string DisplayName => Path ?? "<unnamed>";
        public override string ToString() => $"{TypeName}: {DisplayName}";
    }
}
