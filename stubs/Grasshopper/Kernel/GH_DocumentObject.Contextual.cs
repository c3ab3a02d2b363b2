// Stand-in for the node editor's document objects: the help page an object gives (HTML).
namespace Grasshopper.Kernel
{
    public abstract partial class GH_DocumentObject
    {
        /// <summary>The object's help as HTML; null for none.</summary>
        protected internal virtual string HtmlHelp_Source() => null;
    }
}
