// Stand-in for the CAD host's SDK: focus for the main window, which has no window here.
namespace Rhino
{
    public static partial class RhinoApp
    {
        /// <summary>Gives the main window the keyboard focus; there is no window here, so nothing happens.</summary>
        public static void SetFocusToMainWindow() { }
    }
}
