// Stand-in for the CAD host's SDK: the document's block definition table.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace Rhino.DocObjects.Tables
{
    public partial class InstanceDefinitionTable : CommonComponentTable<InstanceDefinition>
    {
        internal InstanceDefinitionTable(RhinoDoc document) : base(document) { }

        // The geometry is copied and moved so that basePoint becomes the definition's origin;
        // -1 for an invalid name, a name already used, or no geometry.
        public int Add(string name, string description, string url, string urlTag, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            if (!ModelComponent.IsValidComponentName(name) || Find(name) != null || geometry is null)
                return -1;
            var definition = new InstanceDefinition { Name = name, Description = description, Url = url, UrlDescription = urlTag };
            if (!SetObjects(definition, basePoint, geometry, attributes))
                return -1;
            var index = AddItem(definition);
            RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(Document, InstanceDefinitionTableEventType.Added, index, null, definition));
            return index;
        }

        // Nested blocks come in as definition instances of the document (see AddInstance).
        bool SetObjects(InstanceDefinition definition, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
        {
            var items = geometry.Where(x => x != null).ToList();
            if (items.Count == 0)
                return false;
            var attributeList = attributes?.ToList() ?? new List<ObjectAttributes>();
            var move = Transform.Translation(Point3d.Origin - basePoint);
            Document.Objects.RemoveDefinitionObjects(definition.Objects);
            definition.Objects.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                var g = items[i].Duplicate();
                g.Transform(move);
                definition.Objects.Add(Document.Objects.AddDefinitionObject(g, i < attributeList.Count ? attributeList[i] : null));
            }
            return true;
        }

        // Places a block instance inside a definition (a nested block).
        public bool AddInstance(int definitionIndex, int nestedDefinitionIndex, Transform xform, ObjectAttributes attributes)
        {
            var definition = Live(definitionIndex);
            var nested = Live(nestedDefinitionIndex);
            if (definition is null || nested is null || nested == definition)
                return false;
            definition.Objects.Add(Document.Objects.AddDefinitionInstance(nested, xform, attributes));
            return true;
        }

        public InstanceDefinition Find(string instanceDefinitionName) => Named(instanceDefinitionName);

        // With references and deleteReferences false nothing is deleted; otherwise the instances go first.
        public bool Delete(int idefIndex, bool deleteReferences, bool quiet)
        {
            var definition = Live(idefIndex);
            if (definition is null)
                return false;
            var references = definition.GetReferences(1);
            if (references.Length > 0 && !deleteReferences)
                return false;
            foreach (var reference in references.Where(x => !x.IsInstanceDefinitionGeometry))
                Document.Objects.Delete(reference, quiet, true);
            foreach (var owner in Items.Where(x => !x.IsDeleted))
                owner.Objects.RemoveAll(x => x is InstanceObject i && i.InstanceDefinition == definition);
            definition.IsDeleted = true;
            RhinoDoc.RaiseInstanceDefinitionTableEvent(new InstanceDefinitionTableEventArgs(Document, InstanceDefinitionTableEventType.Deleted, idefIndex, definition, null));
            return true;
        }
    }
}
