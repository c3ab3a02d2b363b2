// Stand-in for the CAD host's SDK: the document's hatch pattern table and its events.
using System;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
    public enum HatchPatternTableEventType { Added, Deleted, Undeleted, Modified, Sorted, Current }

    public partial class HatchPatternTableEventArgs : EventArgs
    {
        internal HatchPatternTableEventArgs(RhinoDoc document, HatchPatternTableEventType type, int index, HatchPattern oldState, HatchPattern newState)
        {
            Document = document; EventType = type; HatchPatternIndex = index; OldState = oldState; NewState = newState;
        }

        public RhinoDoc Document { get; }
        public HatchPatternTableEventType EventType { get; }
        public int HatchPatternIndex { get; }
        public HatchPattern OldState { get; }
        public HatchPattern NewState { get; }
    }

    public partial class HatchPatternTable : CommonComponentTable<HatchPattern>
    {
        internal HatchPatternTable(RhinoDoc document) : base(document) { }

        // -1 for an invalid name or one the table already holds.
        public int Add(HatchPattern pattern)
        {
            var index = AddNamedCopy(pattern, x => x.Duplicate());
            if (index >= 0)
                RhinoDoc.RaiseHatchPatternTableEvent(new HatchPatternTableEventArgs(Document, HatchPatternTableEventType.Added, index, null, Items[index]));
            return index;
        }

        public HatchPattern FindName(string name) => Named(name);

        // A pattern still used by a live hatch is kept.
        public bool Delete(int index, bool quiet)
        {
            // The quiet argument is ignored here, whereas in Rhino a false quiet lets a warning
            // box appear when the pattern cannot be deleted.
            var pattern = Live(index);
            if (pattern is null || Document.Objects.All.Any(x => !x.IsDeleted && x.Geometry is Geometry.Hatch h && h.PatternIndex == index))
                return false;
            pattern.IsDeleted = true;
            RhinoDoc.RaiseHatchPatternTableEvent(new HatchPatternTableEventArgs(Document, HatchPatternTableEventType.Deleted, index, pattern, null));
            return true;
        }
    }
}
