// Stand-in for the CAD host's SDK: the document's linetype table; index -1 is Continuous.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public partial class LinetypeTable : CommonComponentTable<Linetype>
    {
        internal LinetypeTable(RhinoDoc document) : base(document) { }

        // -1 for an invalid name or one the table already holds.
        public int Add(Linetype linetype)
        {
            if (linetype is null || !ModelComponent.IsValidComponentName(linetype.Name) || Find(linetype.Name) >= 0)
                return -1;
            var copy = linetype.Duplicate();
            copy.Id = linetype.Id;
            var index = AddItem(copy);
            RhinoDoc.RaiseLinetypeTableEvent(new LinetypeTableEventArgs(Document, LinetypeTableEventType.Added, index, null, copy));
            return index;
        }

        public int Find(string name) =>
            Items.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase))?.Index ?? -1;

        public Linetype FindName(string name) => this[Find(name)];

        public bool Modify(Linetype newSettings, int index, bool quiet)
        {
            var linetype = Live(index);
            if (linetype is null || newSettings is null || !ModelComponent.IsValidComponentName(newSettings.Name))
                return false;
            var found = Find(newSettings.Name);
            if (found >= 0 && found != index)
                return false;
            var old = linetype.Duplicate();
            old.Id = linetype.Id;
            Items[index] = newSettings.Duplicate();
            Items[index].Id = linetype.Id;
            Items[index].Index = index;
            Items[index].Document = Document;
            RhinoDoc.RaiseLinetypeTableEvent(new LinetypeTableEventArgs(Document, LinetypeTableEventType.Modified, index, old, Items[index]));
            return true;
        }

        // A linetype still used by a live object or layer is kept.
        public bool Delete(int index, bool quiet)
        {
            var linetype = Live(index);
            if (linetype is null)
                return false;
            if (Document.Objects.All.Any(x => !x.IsDeleted && x.Attributes.LinetypeIndex == index) ||
                Document.Layers.Any(x => !x.IsDeleted && x.LinetypeIndex == index))
                return false;
            linetype.IsDeleted = true;
            RhinoDoc.RaiseLinetypeTableEvent(new LinetypeTableEventArgs(Document, LinetypeTableEventType.Deleted, index, linetype, null));
            return true;
        }

        public bool Delete(IEnumerable<int> indices, bool quiet) => indices.ToList().Aggregate(true, (ok, i) => Delete(i, quiet) && ok);
    }
}
