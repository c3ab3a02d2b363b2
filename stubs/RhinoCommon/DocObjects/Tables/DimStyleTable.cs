// Stand-in for the CAD host's SDK: the document's annotation styles; a new document holds one, "Default", current.
using System;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public enum DimStyleTableEventType { Added, Deleted, Undeleted, Modified, Sorted, Current }

    public partial class DimStyleTableEventArgs : EventArgs
    {
        internal DimStyleTableEventArgs(RhinoDoc document, DimStyleTableEventType type, int index, DimensionStyle oldState, DimensionStyle newState)
        {
            Document = document; EventType = type; Index = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public DimStyleTableEventType EventType { get; }
        public int Index { get; }
        public DimensionStyle OldState { get; }
        public DimensionStyle NewState { get; }
    }

    public partial class DimStyleTable : CommonComponentTable<DimensionStyle>
    {
        internal DimStyleTable(RhinoDoc document) : base(document) { AddItem(new DimensionStyle { Name = "Default" }); }

        public int CurrentIndex { get; private set; }

        public DimensionStyle Current => this[CurrentIndex];

        public bool SetCurrent(int index, bool quiet)
        {
            if (Live(index) is null) return false;
            CurrentIndex = index;
            RhinoDoc.RaiseDimensionStyleTableEvent(new DimStyleTableEventArgs(Document, DimStyleTableEventType.Current, index, null, Items[index]));
            return true;
        }

        public int Find(string name) => Named(name)?.Index ?? -1;

        public DimensionStyle FindName(string name) => this[Find(name)];

        // -1 for an invalid name or one the table already holds.
        public int Add(DimensionStyle style)
        {
            var index = AddNamedCopy(style, x => x.Duplicate());
            if (index >= 0)
                RhinoDoc.RaiseDimensionStyleTableEvent(new DimStyleTableEventArgs(Document, DimStyleTableEventType.Added, index, null, Items[index]));
            return index;
        }

        // The current style is kept.
        public bool Delete(int index, bool quiet)
        {
            var style = Live(index);
            // The quiet argument is ignored, so this stub never shows a message, whereas in Rhino
            // a false quiet lets a warning box appear when the style cannot be deleted.
            if (style is null || index == CurrentIndex) return false;
            style.IsDeleted = true;
            RhinoDoc.RaiseDimensionStyleTableEvent(new DimStyleTableEventArgs(Document, DimStyleTableEventType.Deleted, index, style, null));
            return true;
        }
    }
}
