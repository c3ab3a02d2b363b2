// Stand-in for the node editor's document: the helper that records undo events of its objects.
namespace Grasshopper.Kernel
{
    public partial class GH_Document
    {
        GH_UndoUtil undoUtil;

        public GH_UndoUtil UndoUtil => undoUtil ?? (undoUtil = new GH_UndoUtil(this));
    }

    public class GH_UndoUtil
    {
        readonly GH_Document document;

        internal GH_UndoUtil(GH_Document document) { this.document = document; }

        /// <summary>Records an undo event that restores the whole state of the object.</summary>
        public void RecordGenericObjectEvent(string name, IGH_DocumentObject obj) => document.UndoServer.RecordEvent(name);
    }
}
