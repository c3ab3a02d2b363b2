// Stand-in for the CAD host's SDK: the shared part of the document's component tables (layers, linetypes, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public abstract partial class CommonComponentTable<T> : IEnumerable<T> where T : ModelComponent
    {
        internal readonly List<T> Items = new List<T>();

        internal CommonComponentTable(RhinoDoc document) { Document = document; }

        public RhinoDoc Document { get; }

        // Deleted entries are counted too: indices never move.
        public int Count => Items.Count;

        // Null for an index out of range.
        public T this[int index] => index >= 0 && index < Items.Count ? Items[index] : null;

        public T FindId(Guid id) => Items.FirstOrDefault(x => x.Id == id && !x.IsDeleted);

        // Takes the component into the table: its index, document and (when it has none) id.
        internal int AddItem(T item)
        {
            if (item.Id == Guid.Empty || Items.Any(x => x.Id == item.Id))
                item.Id = Guid.NewGuid();
            item.Index = Items.Count;
            item.Document = Document;
            item.IsDeleted = false;
            Items.Add(item);
            return item.Index;
        }

        internal T Live(int index)
        {
            var item = this[index];
            return item is null || item.IsDeleted ? null : item;
        }

        // The live entry of that name (case does not count), or null.
        internal T Named(string name) => Items.FirstOrDefault(x => !x.IsDeleted && string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));

        // Takes a copy (with the item's id) of an item whose name is valid and not in the table yet; -1 otherwise.
        internal int AddNamedCopy(T item, Func<T, T> duplicate)
        {
            if (item is null || !ModelComponent.IsValidComponentName(item.Name) || Named(item.Name) != null)
                return -1;
            var copy = duplicate(item);
            copy.Id = item.Id;
            return AddItem(copy);
        }

        public IEnumerator<T> GetEnumerator() => Items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
