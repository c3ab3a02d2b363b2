// Stand-in for the CAD host's SDK: a block definition; its objects live in the object table as definition geometry.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
    public partial class InstanceDefinition : ModelComponent
    {
        internal List<RhinoObject> Objects { get; } = new List<RhinoObject>();

        public string Description { get; set; }
        public string Url { get; set; }
        public string UrlDescription { get; set; }
        public InstanceDefinitionUpdateType UpdateType { get; set; } = InstanceDefinitionUpdateType.Embedded;
        public string SourceArchive { get; set; }
        public UnitSystem UnitSystem { get; set; } = UnitSystem.None;

        public int ObjectCount => Objects.Count;

        public RhinoObject Object(int index) => index >= 0 && index < Objects.Count ? Objects[index] : null;

        public RhinoObject[] GetObjects() => Objects.ToArray();

        // The instances of this definition in the document, nested ones included.
        public InstanceObject[] GetReferences(int whereToLook)
        {
            if (Document is null)
                return new InstanceObject[0];
            var settings = new ObjectEnumeratorSettings { IdefObjects = whereToLook != 0, HiddenObjects = true };
            return Document.Objects.GetObjectList(settings).OfType<InstanceObject>().Where(x => x.InstanceDefinition == this).ToArray();
        }

        // The number of live instances of this definition placed directly in the model.
        public int UseCount() => GetReferences(0).Length;
    }
}
