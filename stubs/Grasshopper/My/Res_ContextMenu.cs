// Stand-in for the node editor's context menu icons: blank bitmaps.
using System.Drawing;

namespace Grasshopper.My.Resources
{
    public static partial class Res_ContextMenu
    {
        public static Bitmap Modifier_Synchronize_16x16 => new Bitmap(16, 16);
    }
}
