// Stand-in for the node editor's application state: the canvas is there from the start.
using Grasshopper.GUI.Canvas;

namespace Grasshopper
{
    public static partial class Instances
    {
        // A canvas needs the windowing system; where there is none, there is no canvas.
        static Instances()
        {
            try { ActiveCanvas = new GH_Canvas(); }
            catch (System.Exception) { ActiveCanvas = null; }
        }
    }
}
