// Stand-in for the CAD host's SDK: drawing helpers; an SVG icon becomes a blank bitmap.
using System.Drawing;

namespace Rhino.UI
{
    public static partial class DrawingUtilities
    {
        public static Bitmap BitmapFromSvg(string svg, int width, int height, bool adjustForDarkMode) => new Bitmap(width, height);
    }
}
