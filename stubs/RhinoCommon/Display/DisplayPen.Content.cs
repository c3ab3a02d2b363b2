// Stand-in for the CAD host's display SDK: a pen drawn the way a linetype draws.
using System;
using System.Drawing;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Display
{
    public partial class DisplayPen
    {
        /// <summary>
        /// The linetype's dashes and gaps (a dot as a dash of 0) times the pattern scale, and its width:
        /// in screen pixels where the width has no units, in world units otherwise; no width is 1 pixel.
        /// </summary>
        public static DisplayPen FromLinetype(Linetype linetype, Color color, double patternScale)
        {
            var pen = new DisplayPen { Color = color };
            if (linetype is null) return pen;
            if (linetype.Width > 0)
            {
                pen.Thickness = (float)linetype.Width;
                pen.ThicknessSpace = linetype.WidthUnits == UnitSystem.None ? CoordinateSystem.Screen : CoordinateSystem.World;
            }
            pen.SetPattern(linetype.GetSegments().Select(x => (float)(Math.Abs(x) * patternScale)));
            pen.PatternLengthInWorldUnits = linetype.AlwaysModelDistances;
            return pen;
        }
    }
}
