// Stand-in for the node editor's preview: the editor document a preview belongs to, and its preview mode.
namespace Grasshopper.Kernel
{
    public enum GH_PreviewMode { Disabled, Wireframe, Shaded }

    public partial class GH_Document
    {
        public GH_PreviewMode PreviewMode { get; set; } = GH_PreviewMode.Shaded;
    }

    public partial interface IGH_PreviewArgs
    {
        GH_Document Document { get; }
    }

    public partial class GH_PreviewArgs
    {
        GH_Document document;

        /// <summary>The editor document being previewed; a new one (shaded preview) where the host names none.</summary>
        public GH_Document Document { get => document ??= new GH_Document(); set => document = value; }
    }
}
