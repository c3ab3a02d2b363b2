// Stand-in for the node editor's application state: its document window as the GUI toolkit sees it.
namespace Grasshopper
{
    public static partial class Instances
    {
        /// <summary>The editor's window, the owner of its dialogs; none here, so dialogs have no owner.</summary>
        public static Eto.Forms.Window EtoDocumentEditor => null;
    }
}
