// Stand-in for the node editor's model content: pushing content into a document, pulling it back by id, and its identity there.
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Rhinoceros.Drafting;
using Grasshopper.Rhinoceros.Model;
using Grasshopper.Rhinoceros.Render;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros
{
    public abstract partial class ModelContent : IGH_ModelContent
    {
        public new abstract partial class Attributes
        {
            /// <summary>The document content this was read from or pushed to; null outside any document.</summary>
            public ModelContentId? RuntimeId { get; set; }
            /// <summary>True where the document content is gone.</summary>
            public bool Deleted { get; set; }
            /// <summary>A snapshot that no longer follows its document.</summary>
            public bool Frozen { get; set; }
        }

        public global::Grasshopper.Rhinoceros.ModelContentEnabler ContentEnabler => global::Grasshopper.Rhinoceros.ModelContentEnabler.Of(this);
        public string ContentId => Id?.ToString();
        /// <summary>The id of the document content this stands for, once pushed or pulled.</summary>
        public Guid ReferenceID { get; set; }

        public Attributes ToAttributes() => Content.Copy();

        /// <summary>An editable copy; without identity the copy has no id, without runtime it refers to no document content.</summary>
        public Attributes ToAttributes(bool identity, bool runtime)
        {
            var attributes = Content.Copy();
            if (!identity) attributes.Id = null;
            if (!runtime) attributes.RuntimeId = null;
            return attributes;
        }

        /// <summary>A parent given by its path; an empty path is no parent.</summary>
        public static implicit operator ModelContent(string path) => string.IsNullOrEmpty(path) ? null : new ContentPath(path);

        sealed class ContentPath : ModelContent
        {
            sealed class PathAttributes : Attributes
            {
                public override ModelData ToModelData() => new ContentPath(this);
            }

            ContentPath(Attributes attributes) : base(attributes) { }
            public ContentPath(string path) : base(new PathAttributes { Path = path, Name = path.Split(new[] { ModelContentName.Separator }, StringSplitOptions.None).Last() }) { }
            public override string ToString() => Path;
        }

        /// <summary>A name ("A") or, where nested is not false, a path ("A::B"); where nested is true an empty path (the root) too.</summary>
        public bool IsValidContentName(string name, bool? nested)
        {
            if (name is null) return false;
            if (name.Length == 0) return nested == true;
            var parts = name.Split(new[] { ModelContentName.Separator }, StringSplitOptions.None);
            return (parts.Length == 1 || nested != false) && parts.All(ModelComponent.IsValidComponentName);
        }

        /// <summary>A copy that no longer refers to its document content when frozen.</summary>
        public ModelContent AsFrozen(bool frozen)
        {
            var attributes = Content.Copy();
            attributes.Frozen = frozen;
            if (frozen) attributes.RuntimeId = null;
            return (ModelContent)attributes.ToModelData();
        }

        /// <summary>The model content of a document object, table entry, render content or named view, referring to it; model content itself is kept.</summary>
        public static ModelContent Cast(object value)
        {
            ModelContent content;
            switch (value)
            {
                case ModelContent model: return model;
                case RhinoObject obj: content = (ModelObject)obj; break;
                case Layer layer: content = (ModelLayer)layer; break;
                case InstanceDefinition definition: content = (ModelInstanceDefinition)definition; break;
                case Linetype linetype: content = (ModelLinetype)linetype; break;
                case HatchPattern pattern: content = (ModelHatchPattern)pattern; break;
                case Material material: content = (ModelRenderMaterial)material; break;
                case Rhino.Render.RenderMaterial material: content = (ModelRenderMaterial)material; break;
                case Rhino.Render.RenderEnvironment environment: content = (ModelRenderEnvironment)environment; break;
                case Rhino.Render.RenderTexture texture: content = (ModelRenderTexture)texture; break;
                case ViewInfo view: return Display.ModelNamedView.Cast(view);
                default: return null;
            }
            var (doc, id) = value is Rhino.Render.RenderContent render ? (render.DocumentOwner, render.Id) : (((ModelComponent)value).Document, ((ModelComponent)value).Id);
            if (doc != null) content.values.RuntimeId = new ModelContentId(doc, id);
            content.ReferenceID = id;
            return content;
        }

        /// <summary>The document's table entry or object, render content, or view (by its main viewport) of an id; null for none.</summary>
        static object FromId(RhinoDoc doc, Guid id)
            => doc is null ? null : (object)doc.Manifest.FindId(id) ?? (object)Rhino.Render.RenderContent.FromId(doc, id) ?? doc.Views.Find(id);

        /// <summary>The id of the document content this stands for: the one it refers to, its own id, or a table entry of its name.</summary>
        public Guid? RuntimeId(RhinoDoc doc)
        {
            if (doc is null || values.Deleted) return null;
            if (values.RuntimeId is ModelContentId runtime && runtime.Document == doc)
                return FromId(doc, runtime.ContentId) != null ? runtime.ContentId : (Guid?)null;
            if (Id is Guid id && FromId(doc, id) != null) return id;
            var name = Name.ToString();
            switch (this)
            {
                case ModelLayer _: return Path is null ? null : doc.Layers[doc.Layers.FindByFullPath(Path, -1)]?.Id;
                case ModelLinetype _: return doc.Linetypes[doc.Linetypes.Find(name)]?.Id;
                case ModelRenderMaterial _: return doc.Materials[doc.Materials.Find(name, true)]?.Id;
                case ModelInstanceDefinition _: return doc.InstanceDefinitions.Find(name)?.Id;
                default: return null;
            }
        }

        /// <summary>
        /// Read only: finds the document content this stands for (the object the context's attributes
        /// name first). Otherwise adds it, or updates the object the attributes name, in one undo
        /// record; tracks it, and the table entries it brought along as its dependencies, as the
        /// context says. The runtime id is the content's id in "B" form.
        /// </summary>
        public bool PushContent(PushContentContext context, out string runtimeId)
        {
            runtimeId = null;
            var doc = context.Target;
            if (doc is null) return false;
            var key = (context.TrackInfo.CacheName, (IGH_ModelContent)this);
            if (context.ObjectMap != null && context.ObjectMap.TryGetValue(key, out runtimeId)) return true;
            if (!IsValid)
            {
                context.AddMessage(PushContentMessage.MessageSeverity.Error, IsValidWhyNot);
                return false;
            }
            var target = context.Attributes?.ObjectId ?? Guid.Empty;
            Guid? id;
            if (context.Permissions == PushContentPermissions.AllowReadOnly)
                id = target != Guid.Empty && doc.Objects.FindId(target) != null ? target : RuntimeId(doc);
            else
            {
                var undo = doc.BeginUndoRecord($"Push {TypeName}");
                try { id = Write(doc, context, target); }
                finally { doc.EndUndoRecord(undo); }
            }
            if (id is null) return false;
            runtimeId = id.Value.ToString("B");
            if (context.ObjectMap != null) context.ObjectMap[key] = runtimeId;
            return true;
        }

        Guid? Write(RhinoDoc doc, PushContentContext context, Guid target)
        {
            var before = new HashSet<Guid>(doc.Manifest.ComponentEnumerable().Select(x => x.Id));
            var id = Guid.Empty;
            var done = this is ModelObject obj && doc.Objects.FindId(target) is RhinoObject existing
                ? Update(doc, obj, existing, out id)
                : BakeGeometry(doc, context.Attributes, out id);
            if (!done || id == Guid.Empty)
            {
                context.AddMessage(PushContentMessage.MessageSeverity.Warning, $"{TypeName} can not be added to the document");
                return null;
            }
            var track = context.TrackInfo;
            if (!track.IsEmpty)
            {
                var found = FromId(doc, id);
                ModelContentEnabler.Of(found).TrackContent(found, track);
                foreach (var added in doc.Manifest.ComponentEnumerable().Where(x => !before.Contains(x.Id) && x.Id != id && !(x is RhinoObject)))
                    ModelContentEnabler.Of(added).TrackContent(added, track.With(null, null, null, 1, null));
            }
            if (!string.IsNullOrEmpty(context.GroupName) && doc.Objects.FindId(id) != null)
            {
                var group = doc.Groups.Find(context.GroupName);
                doc.Groups.AddToGroup(group >= 0 ? group : doc.Groups.Add(context.GroupName), id);
            }
            return id;
        }

        /// <summary>Gives a document object this object's geometry and attributes; a block instance is added anew instead.</summary>
        static bool Update(RhinoDoc doc, ModelObject obj, RhinoObject existing, out Guid id)
        {
            id = existing.Id;
            if (GH_Convert.TryConvert(obj.Geometry, out GeometryBase geometry) && doc.Objects.Replace(id, geometry))
                return doc.Objects.ModifyAttributes(id, obj.ToObjectAttributes(doc, doc.Objects.FindId(id).Attributes), true);
            return obj.BakeGeometry(doc, null, out id);
        }

        /// <summary>The content of a document id as it is now; where it is gone, a copy of this marked deleted.</summary>
        public IGH_ModelContent PullContent(ModelContentId id)
        {
            if (Cast(FromId(id.Document, id.ContentId)) is ModelContent content) return content;
            var gone = Content.Copy();
            gone.Deleted = true;
            gone.RuntimeId = id;
            return gone.ToModelData() as ModelContent;
        }
    }

    /// <summary>What every model value's settings tell about the document content behind them.</summary>
    public static partial class ModelDataAttributesExtensions
    {
        extension(ModelData.Attributes attributes)
        {
            public bool Deleted => (attributes as ModelContent.Attributes)?.Deleted ?? false;
            public ModelContentId? RuntimeId => (attributes as ModelContent.Attributes)?.RuntimeId;
        }
    }
}
