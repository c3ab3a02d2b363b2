// Stand-in for the node editor's document: which host document it may read and write, and who owns it.
using Rhino;
using Rhino.Commands;

namespace Grasshopper.Kernel
{
    /// <summary>An object that holds a document of its own (a cluster): the document it sits in.</summary>
    public partial interface IGH_DocumentOwner
    {
        GH_Document OwnerDocument();
    }

    public partial class GH_Document
    {
        /// <summary>The object holding this document; null for a document on its own.</summary>
        public IGH_DocumentOwner Owner { get; set; }

        /// <summary>Any open host document may be read.</summary>
        public bool CanRead(RhinoDoc doc) => doc != null;

        /// <summary>Only the host document this document works in may be written.</summary>
        public bool CanWrite(RhinoDoc doc) => doc != null && doc == RhinoDocument;

        /// <summary>The host command this document runs as; null: it runs on the canvas.</summary>
        public Command RunningAsCommand() => null;

        /// <summary>Whether the document's changes get undo records of their own; not while it runs as part of a command.</summary>
        public bool HasPrivateUndoRecord => RunningAsCommand() is null;
    }

    /// <summary>A component that can compute on several threads; InPreSolve is set by the editor while it collects tasks.</summary>
    public partial interface IGH_TaskCapableComponent
    {
        bool UseTasks { get; set; }
        bool InPreSolve { get; set; }
        void RequestTaskCancellation();
    }
}
