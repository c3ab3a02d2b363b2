// Stand-in for the node editor's object interfaces: redrawing an object, and a parameter's model references.
namespace Grasshopper.Kernel
{
    public partial interface IGH_DocumentObject
    {
        void OnDisplayExpired(bool redraw);
    }

    public partial interface IGH_Param
    {
        void RegisterRemoteIDs(GH_GuidTable table);
    }
}
