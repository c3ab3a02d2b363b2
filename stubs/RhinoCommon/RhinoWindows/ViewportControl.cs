// Stand-in for the CAD host's SDK: ViewportControl, a WinForms control showing a viewport; it paints nothing.
using Rhino.Display;

namespace RhinoWindows.Forms.Controls
{
    public partial class ViewportControl : System.Windows.Forms.Control
    {
        public RhinoViewport Viewport { get; } = new RhinoViewport();
    }
}
