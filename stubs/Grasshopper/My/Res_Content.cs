// Stand-in for the node editor's object, main menu and canvas icons: blank bitmaps.
using System.Drawing;

namespace Grasshopper.My.Resources
{
    public static partial class Res_ObjectIcons
    {
        /// <summary>
        /// Each of these icons is a blank bitmap here, while Grasshopper's resource holds a drawn
        /// icon of the named size.
        /// </summary>
        public static Bitmap Param_ReadCache_24x24 => new Bitmap(24, 24);
        public static Bitmap Param_WriteCache_24x24 => new Bitmap(24, 24);
        public static Bitmap Param_Generic_24x24 => new Bitmap(24, 24);
    }

    public static partial class Res_MainMenu
    {
        public static Bitmap Object_UseTasks_On_20x20 => new Bitmap(20, 20);
        public static Bitmap Object_UseTasks_Off_20x20 => new Bitmap(20, 20);
    }

    public static partial class Res_GUI
    {
        public static Bitmap Pause_Symbol_24x24 => new Bitmap(24, 24);
    }
}
