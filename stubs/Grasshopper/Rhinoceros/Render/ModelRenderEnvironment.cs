// Stand-in for the node editor's model content: ModelRenderEnvironment, a render environment, and its field values.
using System;
using System.Linq;
using Rhino;
using Rhino.DocObjects;
using Rhino.Render;

namespace Grasshopper.Rhinoceros.Render
{
    /// <summary>A render environment: a name and, once it has settings, its render content.</summary>
    public partial class ModelRenderEnvironment : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public RenderEnvironment RenderEnvironment { get; set; }

            /// <summary>A new environment holding a copy of the content, named as the attributes are.</summary>
            public override ModelData ToModelData()
            {
                var a = (Attributes)Copy();
                a.RenderEnvironment = (RenderEnvironment)a.RenderEnvironment?.MakeCopy();
                if (a.RenderEnvironment != null && !a.Name.IsEmpty) a.RenderEnvironment.Name = a.Name.ToString();
                return new ModelRenderEnvironment(a);
            }
        }

        public ModelRenderEnvironment() : base(new Attributes()) { }
        protected ModelRenderEnvironment(Attributes attributes) : base(attributes) { }
        public ModelRenderEnvironment(RenderEnvironment environment)
            : this(new Attributes { Id = environment.Id, Name = environment.Name, Notes = environment.Notes, Tags = environment.Tags, RenderEnvironment = environment }) { }

        public static explicit operator ModelRenderEnvironment(RenderEnvironment environment) => environment is null ? null : new ModelRenderEnvironment(environment);

        public RenderEnvironment RenderEnvironment => ((Attributes)Content).RenderEnvironment;

        /// <summary>An editable copy; its content is a copy too.</summary>
        public Attributes ToAttributes()
        {
            var a = (Attributes)Content.Copy();
            a.RenderEnvironment = (RenderEnvironment)a.RenderEnvironment?.MakeCopy();
            return a;
        }

        /// <summary>A name: the active document's environment of that name, or a new one.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case RenderEnvironment environment: return new ModelRenderEnvironment(environment).Content;
                case string text when !string.IsNullOrWhiteSpace(text):
                    var found = ActiveDoc?.RenderEnvironments.FirstOrDefault(x => string.Equals(x.Name, text.Trim(), StringComparison.OrdinalIgnoreCase));
                    return found != null ? new ModelRenderEnvironment(found).Content : new Attributes { Name = text.Trim() };
                default: return null;
            }
        }

        /// <summary>Adds a copy of the content to the document's environments, unless it is there already.</summary>
        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var content = RenderEnvironment ?? (RenderEnvironment)RenderContentType.NewContentFromTypeId(ContentUuids.BasicEnvironmentType);
            obj_guid = content.Id;
            if (doc.RenderEnvironments.Any(x => x.Id == content.Id)) return true;
            content = (RenderEnvironment)content.MakeCopy();
            if (!Name.IsEmpty) content.Name = Name.ToString();
            return doc.RenderEnvironments.Add(content);
        }
    }

    public static class ModelRenderEnvironmentValueFields
    {
        /// <summary>The value of a field of the environment's content; null where it has none of that kind.</summary>
        public static T? GetFieldValue<T>(this ModelRenderEnvironment environment, string key) where T : struct =>
            environment?.RenderEnvironment != null && environment.RenderEnvironment.Fields.TryGetValue(key, out T value) ? value : (T?)null;
    }

    public static class ModelRenderEnvironmentReferenceFields
    {
        /// <summary>The value of a field of the environment's content; null where it has none of that kind.</summary>
        public static T GetFieldValue<T>(this ModelRenderEnvironment environment, string key) where T : class =>
            environment?.RenderEnvironment != null && environment.RenderEnvironment.Fields.TryGetValue(key, out T value) ? value : null;
    }
}
