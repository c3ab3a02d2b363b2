// Stand-in for the CAD host's SDK: the appearance colour the plug-in draws its guides with.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
    public static partial class AppearanceSettings
    {
        public static Color LockedObjectColor { get; set; } = Color.FromArgb(105, 105, 105);
    }
}
