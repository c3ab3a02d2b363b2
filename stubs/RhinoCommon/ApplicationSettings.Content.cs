// Stand-in for the CAD host's SDK: the colour of feedback drawn while a command runs.
using System.Drawing;

namespace Rhino.ApplicationSettings
{
    public static partial class AppearanceSettings
    {
        public static Color FeedbackColor { get; set; } = Color.FromArgb(0, 0, 0);
    }
}
