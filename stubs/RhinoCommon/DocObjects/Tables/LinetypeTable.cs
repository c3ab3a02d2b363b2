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
            var index = AddNamedCopy(linetype, x => x.Duplicate());
            if (index >= 0)
                RhinoDoc.RaiseLinetypeTableEvent(new LinetypeTableEventArgs(Document, LinetypeTableEventType.Added, index, null, Items[index]));
            return index;
        }

        public int Find(string name) => Named(name)?.Index ?? -1;

        public Linetype FindName(string name) => this[Find(name)];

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
