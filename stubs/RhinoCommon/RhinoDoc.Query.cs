// Stand-in for the CAD host's SDK: the open documents, and a document's location on earth.
using Rhino.DocObjects;

namespace Rhino
{
    public sealed partial class RhinoDoc
    {
        EarthAnchorPoint earthAnchorPoint = new EarthAnchorPoint();

        public static RhinoDoc[] OpenDocuments() => openDocuments.ToArray();

        /// <summary>True while an undo (or a redo) replays an earlier state.</summary>
        public bool UndoActive { get; internal set; }
        public bool RedoActive { get; internal set; }

        /// <summary>A copy of the document's location; setting it raises DocumentPropertiesChanged.</summary>
        public EarthAnchorPoint EarthAnchorPoint
        {
            get => earthAnchorPoint.Duplicate();
            set
            {
                earthAnchorPoint = value?.Duplicate() ?? new EarthAnchorPoint();
                DocumentPropertiesChanged?.Invoke(this, new DocumentEventArgs(this));
            }
        }
    }
}
