// Stand-in for the node editor's model content: ModelInstanceDefinition, a block definition (its objects and their units).
using System;
using System.Linq;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Grasshopper.Rhinoceros.Model
{
    /// <summary>A block definition: its objects, units, name, notes, URL, and where it is linked from.</summary>
    [TypeName("Model Block Definition")]
    public partial class ModelInstanceDefinition : ModelContent
    {
        public new class Attributes : ModelContent.Attributes
        {
            public ModelObject[] Objects { get; set; }
            public ModelUnitSystem.Value? Units { get; set; }
            public string Url { get; set; }
            public string UrlDescription { get; set; }
            public InstanceDefinitionUpdateType? UpdateType { get; set; }
            public string FilePath { get; set; }

            public override ModelData ToModelData() => new ModelInstanceDefinition((Attributes)Copy());

            public static implicit operator ModelInstanceDefinition(Attributes attributes) => (ModelInstanceDefinition)attributes?.ToModelData();

            /// <summary>Takes the content of another definition: its objects, units, notes, URL and user text.</summary>
            public void CopyContent(ModelInstanceDefinition definition)
            {
                if (definition is null) return;
                Objects = definition.Objects?.ToArray();
                Units = definition.Units;
                Notes = definition.Notes;
                Url = definition.Url;
                UrlDescription = definition.UrlDescription;
                UserText = definition.UserText;
            }

            /// <summary>A definition of a whole document: its model objects, model units, notes and user text.</summary>
            public static Attributes From(RhinoDoc doc)
            {
                var settings = new ObjectEnumeratorSettings { HiddenObjects = true, LockedObjects = true };
                var strings = doc.GetUserStrings();
                return new Attributes
                {
                    Objects = doc.Objects.GetObjectList(settings).Where(x => !x.IsInstanceDefinitionGeometry).Select(x => (ModelObject)x).ToArray(),
                    Units = new ModelUnitSystem.Value(doc.ModelUnitSystem, null),
                    Notes = doc.Notes,
                    UserText = strings.Count > 0 ? new ModelUserText(strings) : null,
                };
            }
        }

        public ModelInstanceDefinition() : base(new Attributes()) { }
        protected ModelInstanceDefinition(Attributes attributes) : base(attributes) { }

        Attributes Values => (Attributes)Content;
        public Attributes ToAttributes() => (Attributes)Content.Copy();

        public ModelObject[] Objects => Values.Objects;
        public ModelUnitSystem.Value? Units => Values.Units;
        public string Url => Values.Url;
        public string UrlDescription => Values.UrlDescription;
        public InstanceDefinitionUpdateType? UpdateType => Values.UpdateType;
        public string FilePath => Values.FilePath;

        public static explicit operator ModelInstanceDefinition(InstanceDefinition definition)
        {
            if (definition is null) return null;
            var attributes = new Attributes
            {
                Objects = definition.GetObjects().Select(x => (ModelObject)x).ToArray(),
                Units = definition.UnitSystem == UnitSystem.None ? (ModelUnitSystem.Value?)null : new ModelUnitSystem.Value(definition.UnitSystem, null),
                Notes = definition.Description,
                Url = definition.Url,
                UrlDescription = definition.UrlDescription,
                UpdateType = definition.UpdateType,
                FilePath = string.IsNullOrEmpty(definition.SourceArchive) ? null : definition.SourceArchive,
            };
            attributes.From(definition);
            return new ModelInstanceDefinition(attributes);
        }

        /// <summary>A name: the active document's definition of that name, or a new one.</summary>
        protected override ModelContent.Attributes CastFromSource(object source)
        {
            switch (source)
            {
                case InstanceDefinition definition: return ((ModelInstanceDefinition)definition).Content;
                case string text when !string.IsNullOrWhiteSpace(text):
                    var found = ActiveDoc?.InstanceDefinitions.Find(text.Trim());
                    return found != null ? ((ModelInstanceDefinition)found).Content : new Attributes { Name = text.Trim() };
                default: return null;
            }
        }

        public override string IsValidWhyNot => Name.IsValid ? string.Empty : $"Block Definition: '{Name}' is not a valid name";

        /// <summary>
        /// The index of this definition in a document: the definition of its name, else a new one
        /// made of its objects (nested blocks are added first), in its units.
        /// </summary>
        public int ToInstanceDefinitionIndex(RhinoDoc doc)
        {
            if (!Name.IsValid) return -1;
            var found = doc.InstanceDefinitions.Find(Name.ToString());
            if (found != null) return found.Index;
            var scale = Units is ModelUnitSystem.Value units && !units.IsPixels && units.Space == ActiveSpace.None
                ? units.MetersPerUnit / new ModelUnitSystem(ActiveSpace.ModelSpace, doc).MetersPerUnit : 1.0;
            var xform = scale == 1.0 ? Transform.Identity : Transform.Scale(Point3d.Origin, scale);
            var objects = Objects?.Where(x => x != null && x.IsValid).ToArray() ?? Array.Empty<ModelObject>();
            var plain = objects.Where(x => !(x.Geometry is GH_InstanceReference)).ToArray();
            var geometry = plain.Select(x => Kernel.GH_Convert.TryConvert(x.Geometry.Transform(xform), out GeometryBase g) ? g : null).ToArray();
            var attributes = plain.Select(x => x.ToObjectAttributes(doc, null)).ToArray();
            var nested = objects.Where(x => x.Geometry is GH_InstanceReference).ToArray();
            if (objects.Length == 0) return -1;
            var index = doc.InstanceDefinitions.Add(Name.ToString(), Notes, Url, UrlDescription, Point3d.Origin,
                geometry.Length > 0 ? geometry : new GeometryBase[] { new Point(Point3d.Origin) }, attributes);
            if (index < 0) return -1;
            foreach (var item in nested)
            {
                var reference = (GH_InstanceReference)item.Geometry;
                var nestedIndex = reference.InstanceDefinition?.ToInstanceDefinitionIndex(doc) ?? -1;
                if (nestedIndex >= 0) doc.InstanceDefinitions.AddInstance(index, nestedIndex, xform * reference.ModelTransform, item.ToObjectAttributes(doc, null));
            }
            var definition = doc.InstanceDefinitions[index];
            definition.UnitSystem = doc.ModelUnitSystem;
            if (UpdateType is InstanceDefinitionUpdateType update) definition.UpdateType = update;
            if (FilePath != null) definition.SourceArchive = FilePath;
            if (UserText != null) foreach (var item in UserText) definition.SetUserString(item.Key, item.Value);
            return index;
        }

        public override bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var index = doc is null ? -1 : ToInstanceDefinitionIndex(doc);
            obj_guid = index < 0 ? Guid.Empty : doc.InstanceDefinitions[index].Id;
            return index >= 0;
        }

        public override string DisplayName => (Name.IsEmpty ? "<unnamed>" : Name.ToString()) + $" ({Objects?.Length ?? 0} objects)";
    }
}
